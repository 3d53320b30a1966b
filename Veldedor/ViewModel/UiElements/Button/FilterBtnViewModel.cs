/*
 * A filter toggle: each touch flips ButtonState and publishes a FilterEvent carrying the new
 * pressed flag and this button's POI type. PoiViewModel instances of that type react by updating
 * their opacity, while the PoiViewModel held here is named as Sender so that it ignores its own
 * event.
 */
using System;
using Veldedor.Core.Model;
using Veldedor.Model;
using Veldedor.Model.Event;

namespace Veldedor.ViewModel.UiElements.Button
{
    public class FilterBtnViewModel : BaseButtonViewModel
    {
        /// <summary>
        /// It is created with a ProjectModel so Type can read and write PoiType before any other
        /// PoiViewModel is assigned. Any replacement also needs a non-null DataModel.
        /// </summary>
        private PoiViewModel _poiViewModel = new PoiViewModel {DataModel = new Model.ProjectModel()};
        
        public PoiViewModel PoiViewModel
        {
            get { return _poiViewModel; }
            set
            {
                _poiViewModel = value;
                OnPropertyChanged("PoiViewModel");
            }
        }

        private string _text = "LOGEMENTS";

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public System.Windows.CornerRadius CornerRadius { get; set; }

        public EPoiPicto Type
        {
            get { return PoiViewModel.PoiType; }
            set { PoiViewModel.PoiType = value; }
        }

        protected override void OnTouch()
        {
            if (ButtonState == EButtonState.Default)
            {
                ButtonState = EButtonState.Pressed;
                App.EventAggregator.GetEvent<FilterEvent>()
                    .Publish(new FilterEventArgs { Filter = true, Sender = _poiViewModel ,Type = Type});
            }
            else
            {
                ButtonState = EButtonState.Default;
                App.EventAggregator.GetEvent<FilterEvent>()
                    .Publish(new FilterEventArgs { Filter = false, Sender = _poiViewModel,Type = Type });
            }
        }
    }
}

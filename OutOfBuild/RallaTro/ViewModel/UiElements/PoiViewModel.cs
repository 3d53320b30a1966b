/*
 * A tappable map point for one project; its title and type are stored in DataModel, which must be
 * set before Title or PoiType is read. Every instance subscribes to FilterEvent: an event for its
 * own type sets Filtered and recomputes Opacity, while an event it sent itself or one for another
 * type is ignored. A touch toggles ButtonState between Default and Active, recomputes opacity and
 * raises TouchEvent.
 */
using RallaTro.Core.Model;
using RallaTro.Data.Domain;
using RallaTro.Data.Helper;
using RallaTro.Model;
using RallaTro.Model.Event;
using RallaTro.ViewModel.UiElements.Button;
using System;
using System.Windows;

namespace RallaTro.ViewModel.UiElements
{
    public class PoiViewModel : BaseButtonViewModel
    {
        /// <summary>
        /// Starts fully opaque until a filter or touch recomputes it.
        /// </summary>
        private double _opacity = 1f;

        public PoiViewModel()
        {
            App.EventAggregator.GetEvent<FilterEvent>().Subscribe(OnFilter);
        }

        private void OnFilter(FilterEventArgs obj)
        {
            if (obj.Sender == this || obj.Type != PoiType) 
                return;

            Filtered = obj.Filter;
            CheckPoiOpacity();
        }

        public event EventHandler TouchEvent;

        public ProjectModel DataModel { get; set; }

        /// <summary>
        /// Le poi est filtré
        /// </summary>
        public bool Filtered;

        /// <summary>
        /// Le poi est l'onglet selectionné dans la fiche
        /// </summary>
        public bool TabSelected;

        public int Id;

        public double Opacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;
                OnPropertyChanged("Opacity");
            }
        }

        public string Title
        {
            get { return DataModel.Title; }
            set
            {
                DataModel.Title = value;
                OnPropertyChanged("Title");
            }
        }

        public EPoiPicto PoiType
        {
            get { return DataModel.PoiType; }
            set
            {
                DataModel.PoiType = value;
                OnPropertyChanged("PoiType");
            }
        }

        private Point _screenPos;
        public Point ScreenPos
        {
            get { return _screenPos; }
            set
            {
                _screenPos = value;
                OnPropertyChanged("ScreenPos");
            }
        }

        private bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                OnPropertyChanged("Visible");
            }
        }
        
        /// <summary>
        /// Only a filtered point in Default state fades: to 0.5 when its tab is selected, to 0
        /// otherwise. An Active or unfiltered point stays at 1, so a filtered point becomes opaque
        /// again once it is touched.
        /// </summary>
        public void CheckPoiOpacity()
        {
            if (Filtered && ButtonState == EButtonState.Default)
                Opacity = (TabSelected ? 0.5f : 0);
            else
                Opacity = 1f;
        }

        protected override void OnTouch()
        {
            ButtonState = ButtonState == EButtonState.Default ? EButtonState.Active : EButtonState.Default;
            CheckPoiOpacity();

            if (TouchEvent != null)
                TouchEvent(this, new EventArgs());
        }
    }
}

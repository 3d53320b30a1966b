/*
 * One point of interest on the map, acting as a toggle button whose opacity follows two inputs:
 * its own pressed state, and FilterEvent messages for its PoiType. Title and PoiType live in
 * DataModel, which must be set before either is read or written. Every instance subscribes to
 * FilterEvent when it is constructed.
 */
using System;
using System.Windows;
using Veldedor.Core.Model;
using Veldedor.Model;
using Veldedor.Model.Event;
using Veldedor.ViewModel.UiElements.Button;

namespace Veldedor.ViewModel.UiElements
{
    public class PoiViewModel : BaseButtonViewModel
    {
        private Point _screenPos;
        private Point _screenPosOrigin;
        private double _opacity = 1;
        private bool _visible;
        /// <summary>
        /// Filtered and TabSelected are plain fields without change notification, so a change to
        /// either shows only after CheckPoiOpacity runs.
        /// </summary>
        public bool Filtered;
        public bool TabSelected;
        public int Id;

        public event EventHandler TouchEvent;

        public ProjectModel DataModel { get; set;}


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

        public Point ScreenPos
        {
            get { return _screenPos; }
            set
            {
                _screenPos = value;
                OnPropertyChanged("ScreenPos");
            }
        }

        public Point ScreenPosOrigin
        {
            get { return _screenPosOrigin; }
            set
            {
                _screenPosOrigin = value; 
                OnPropertyChanged("ScreenPosOrigin");
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                OnPropertyChanged("Visible");
            }
        }

        public PoiViewModel()
        {
            App.EventAggregator.GetEvent<FilterEvent>().Subscribe(OnFilter);
        }

        private void OnFilter(FilterEventArgs obj)
        {
            // Events that name this instance as Sender, as FilterBtnViewModel does for its own
            // PoiViewModel, or that carry another type are ignored.
            if (obj.Sender == this || obj.Type != PoiType) return;
            Filtered = obj.Filter;
            CheckPoiOpacity();
        }

        /// <summary>
        /// A filtered POI in the Default state gets opacity 0, or 0.5 when TabSelected; a pressed
        /// POI stays at 1 even when filtered. Example: Filtered true, Default and TabSelected false
        /// gives 0, and the same POI after a touch gives 1.
        /// </summary>
        public void CheckPoiOpacity()
        {
            if (Filtered && ButtonState == EButtonState.Default)
                Opacity = TabSelected ? 0.5 : 0;
            else
            {
                Opacity = 1;
            }
        }

        protected override void OnTouch()
        {
            ButtonState = ButtonState == EButtonState.Default ? EButtonState.Pressed : EButtonState.Default;
            CheckPoiOpacity();

            if (TouchEvent != null)
                TouchEvent(this,new EventArgs());
        }
    }
}

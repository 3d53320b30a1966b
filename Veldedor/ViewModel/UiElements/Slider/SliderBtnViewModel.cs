/*
 * A date button for the slider that only reports touches through TouchEvent. DateSliderViewModel
 * sets its ButtonState and places it through X and Y.
 */
using System;
using Veldedor.ViewModel.UiElements.Button;

namespace Veldedor.ViewModel.UiElements.Slider
{
    public class SliderBtnViewModel : BaseButtonViewModel
    {
        private int _date;
        private string _uri;

        public event EventHandler TouchEvent; 

        protected override void OnTouch()
        {
            if (TouchEvent != null)
                TouchEvent(this,new EventArgs() );
        }
      
        public int Date
        {
            get { return _date; }
            set
            {
                _date = value;
                OnPropertyChanged("Date");
            }
        }

        public string Uri
        {
            get { return _uri; }
            set
            {
                _uri = value;
                OnPropertyChanged("Uri");
            }
        }


        /// <summary>
        /// X and Y are set once when the slider builds the button and raise no change notification.
        /// </summary>
        public double Y { get; set; }

        public double X { get; set; }
    }
}

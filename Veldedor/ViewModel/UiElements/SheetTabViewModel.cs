/*
 * A tab button that only forwards touches through TouchEvent, and holds colors and a type for its
 * look.
 */
using System;
using System.Windows.Media;
using Veldedor.Core.Model;
using Veldedor.ViewModel.UiElements.Button;

namespace Veldedor.ViewModel.UiElements
{
    public class SheetTabViewModel : BaseButtonViewModel
    {
        public event EventHandler TouchEvent;
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }

        /// <summary>
        /// StartColor is the given color lightened by 102 per channel, capped at 255, with alpha
        /// kept; EndColor is the color itself. Example: RGB 200, 50, 0 gives 255, 152, 102. Neither
        /// property raises change notification, so call this before views read them.
        /// </summary>
        public void SetStartandEndColor(SolidColorBrush areaColor)
        {
            StartColor = new Color();
            EndColor = new Color();

            Color color = areaColor.Color;
            Color lighterColor = Color.FromArgb(color.A,(byte) Math.Min(255, color.R + 102),(byte) Math.Min(255, color.G + 102), (byte)Math.Min(255, color.B + 102));

            StartColor = lighterColor;
            EndColor = areaColor.Color;
        }

        private EPoiPicto _buttonType;
        public EPoiPicto ButtonType
        {
            get { return _buttonType; }
            set
            {
                _buttonType = value;
                OnPropertyChanged("ButtonType");
            }
        }

        public System.Windows.CornerRadius CornerRadius { get; set; }

        public SheetTabViewModel()
        { CornerRadius = new System.Windows.CornerRadius(0);
        }

        protected override void OnTouch()
        {
           
            if (TouchEvent != null)
                TouchEvent(this,new EventArgs() );
        }
    }
}

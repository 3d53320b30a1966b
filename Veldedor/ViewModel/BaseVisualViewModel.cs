/*
 * Base for view models placed on screen: it holds a RefPoint position, an origin Point and a
 * stacking order. Each setter stores the value and raises PropertyChanged, even when the new value
 * equals the old one.
 */
using System.Windows;
using Veldedor.Core.Model;
using Veldedor.Model;
using Veldedor.Modules.Model;

namespace Veldedor.ViewModel
{
    public abstract class BaseVisualViewModel : BaseViewModel
    {
        private int _zIndex;
        private RefPoint _screenPos;
        private Point _screenPosOrigin;

        public RefPoint ScreenPos
        {
            get
            {
                return _screenPos;
            }
            set
            {
                _screenPos = value;
                // The property names are passed as string literals rather than through
                // CallerMemberName. Renaming a property means updating its string, or bindings
                // stop refreshing.
                OnPropertyChanged("ScreenPos");
            }
        }

        public Point ScreenPosOrigin
        {
            get
            {
                return _screenPosOrigin;
            }
            set
            {
                _screenPosOrigin = value;
                OnPropertyChanged("ScreenPosOrigin");
            }
        }

        public int ZIndex
        {
            get { return _zIndex; }
            set
            {
                _zIndex = value;
                // A higher ZIndex draws the element above siblings with lower values in the same
                // panel.
                OnPropertyChanged("ZIndex");
            }
        }
    }
}

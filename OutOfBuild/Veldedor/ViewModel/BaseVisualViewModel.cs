/*
 * Base for view models drawn on screen, adding a position, an origin point and a stacking order,
 * each raising a change notification whenever it is set.
 */
using System.Runtime.CompilerServices;
using System.Windows;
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
            get { return _screenPos; }
            // Raises the event on every set, even when the new value equals the old one;
            // CallerMemberName supplies "ScreenPos".
            set
            {
                _screenPos = value;
                OnPropertyChanged();
            }
        }

        public Point ScreenPosOrigin
        {
            get { return _screenPosOrigin; }
            set
            {
                _screenPosOrigin = value;
                OnPropertyChanged();
            }
        }

        public int ZIndex
        {
            get { return _zIndex; }
            set
            {
                _zIndex = value;
                OnPropertyChanged();
            }
        }
    }
}

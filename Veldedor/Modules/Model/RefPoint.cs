using System.Windows;
using Veldedor.ViewModel;

namespace Veldedor.Modules.Model
{
    /// <summary>
    /// Position on the map: InitPoint is where the element was placed, CurrentPoint where it stands
    /// now. Views move CurrentPoint in place, so both notify to let the links follow.
    /// </summary>
    public class RefPoint : BaseViewModel
    {
        private Point _currentPoint;
        public Point CurrentPoint
        {
            get { return _currentPoint; }
            set
            {
                _currentPoint = value;
                OnPropertyChanged("CurrentPoint");
            }
        }

        private Point _initPoint;
        public Point InitPoint
        {
            get { return _initPoint; }
            set
            {
                _initPoint = value;
                OnPropertyChanged("InitPoint");
            }
        }
    }
}

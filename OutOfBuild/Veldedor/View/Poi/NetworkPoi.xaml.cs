/*
 * Code-behind for a point-of-interest control that resets its bound view model's button state to
 * the default once loading is under way.
 */
using System.Windows;
using System.Windows.Controls;
using Veldedor.Model;
using Veldedor.ViewModel.UiElements;

namespace Veldedor.View.Poi
{
    public partial class NetworkPoi : UserControl
    {
        public PoiViewModel ViewModel
        {
            get { return (PoiViewModel) DataContext; }
        }

        public NetworkPoi()
        {
            InitializeComponent();

            // Loaded priority defers the reset until after bindings apply, when DataContext holds
            // the view model.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new System.Action(() =>
                {
                    if (ViewModel != null)
                        ViewModel.ButtonState = EButtonState.Default;
                }));
        }
    }
}

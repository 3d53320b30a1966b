/*
 * A POI control whose view model has its button state set back to Default once the control has
 * loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace RallaTro.View.Poi
{
    public partial class NetworkPoi : UserControl
    {
        public RallaTro.ViewModel.UiElements.PoiViewModel ViewModel
        {
            get
            {
                // Throws if DataContext holds another type; yields null when unset.
                return (RallaTro.ViewModel.UiElements.PoiViewModel)this.DataContext;
            }
        }
        public NetworkPoi()
        {
            InitializeComponent();
            // Runs at Loaded priority, after the DataContext is likely in place.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded,
                new System.Action(() =>
                {
                    if (ViewModel != null)
                        ViewModel.ButtonState = Model.EButtonState.Default;
                }));
        }
    }
}

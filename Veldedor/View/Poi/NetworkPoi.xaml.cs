/*
 * Code-behind for a view whose DataContext is a PoiViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Veldedor.ViewModel.UiElements;

namespace Veldedor.View.Poi
{
    public partial class NetworkPoi : UserControl
    {
        public PoiViewModel ViewModel
        {
            get { return (PoiViewModel)this.DataContext; }
        }

        public NetworkPoi()
        {
            this.InitializeComponent();
            // Runs at Loaded priority, after construction and data binding. If a view model is
            // present by then, its ButtonState is reset to Default.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded,
                (Action)(() => { if (this.ViewModel != null) { this.ViewModel.ButtonState = Veldedor.Model.EButtonState.Default; } }));
        }
    }
}

/*
 * Code-behind for a POI list button backed by a PoiListBtnViewModel held in its DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Veldedor.ViewModel.UiElements.Button;

namespace Veldedor.View.UiElements.Button
{
    public partial class PoiListBtn : UserControl
    {
        public PoiListBtnViewModel ViewModel
        {
            get { return this.DataContext as PoiListBtnViewModel; }
            set { this.DataContext = value; }
        }

        public PoiListBtn()
        {
            this.InitializeComponent();
            this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Action)(() =>
            {
                // The self-assignment runs the ButtonState setter with its current value once
                // loading is done. This uses the DataContext that exists by then, not the one at
                // construction.
                this.ViewModel.ButtonState = this.ViewModel.ButtonState;
            }));
        }
    }
}

/*
 * Code-behind for a straight slider button that, outside the designer, reassigns its view model's
 * ButtonState to itself once loading reaches Loaded priority.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;

using Veldedor.ViewModel.UiElements.Slider;

namespace Veldedor.View.UiElements.Slider
{
    public partial class SliderBtnStraight : UserControl
    {
        public SliderBtnViewModel ViewModel
        {
            get { return this.DataContext as SliderBtnViewModel; }
        }

        public SliderBtnStraight()
        {
            InitializeComponent();

            // The designer check returns before the reassignment is queued, since that
            // reassignment reads ViewModel.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => { ViewModel.ButtonState = ViewModel.ButtonState; }));
        }
    }
}

/*
 * Code-behind for a selector item that reassigns its view model's ButtonState to itself once
 * loading reaches Loaded priority.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;

using Veldedor.ViewModel.UiElements.Selector;

namespace Veldedor.View.UiElements.Selector
{
    /// <summary>
    /// Logique d'interaction pour SelectorItem.xaml
    /// </summary>
    public partial class SelectorItem : UserControl
    {
        public SelectorItemViewModel ViewModel
        {
            get { return this.DataContext as SelectorItemViewModel; }
        }

        public SelectorItem()
        {
            InitializeComponent();

            // The reassignment is queued at Loaded priority, so it runs after the constructor has
            // returned and after the container can have set the item's DataContext.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => { ViewModel.ButtonState = ViewModel.ButtonState; }));
        }
    }
}

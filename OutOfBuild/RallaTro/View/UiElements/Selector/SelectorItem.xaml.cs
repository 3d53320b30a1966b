/*
 * Builds a selector item view and, at Loaded dispatcher priority, writes its view model's
 * ButtonState back to itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using RallaTro.ViewModel.UiElements.Selector;

namespace RallaTro.View.UiElements.Selector
{
    public partial class SelectorItem : UserControl
    {
        public SelectorItemViewModel ViewModel => DataContext as SelectorItemViewModel;


        public SelectorItem()
        {
            InitializeComponent();

            // This runs after the constructor returns and throws if DataContext is not a
            // SelectorItemViewModel by then.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded,
                new Action(delegate
                {
                    ViewModel.ButtonState = ViewModel.ButtonState;
                }));
        }
    }
}

/*
 * Tab element that sets its visual state once after its first render and clears its parts and view
 * model when it unloads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Veldedor.ViewModel.UiElements;

namespace Veldedor.View.UiElements
{
    public partial class SheetTab : UserControl, IDisposable
    {
        public SheetTabViewModel ViewModel
        {
            get { return DataContext as SheetTabViewModel; }
            set { DataContext = value; }
        }

        public SheetTab()
        {
            InitializeComponent();
            // Queued at Render priority so DataContext is in place before ViewModel is read.
            // Assigning ButtonState to itself sends the value through its setter again, and the
            // state then moves to OnDefault without transitions.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                ViewModel.ButtonState = ViewModel.ButtonState;
                VisualStateManager.GoToState(this, "OnDefault", false);
            }));
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        public void Dispose()
        {
            // Runs only on the UI thread. When called from the finalizer thread, CheckAccess is
            // false and nothing is cleared.
            if (Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    // Detached so a later Unloaded does not run Dispose a second time.
                    Unloaded -= OnUnloaded;
                    if (Rectangle != null)
                    {
                        Rectangle.Background = null;
                        Rectangle.CornerRadius = new CornerRadius();
                    }

                    Rectangle = null;

                    Path.Data = null;

                    ViewModel = null;

                    DataContext = null;

                    if (grid != null && grid.Children != null && grid.Children.Count > 0)
                    {
                        grid.Children.Clear();
                    }
                    grid = null;
                }));
            }
        }

        ~SheetTab()
        {
            Dispose();
        }
    }
}

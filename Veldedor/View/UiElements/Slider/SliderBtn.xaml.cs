using System;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;

using Veldedor.ViewModel.UiElements.Slider;

namespace Veldedor.View.UiElements.Slider
{
    /// <summary>
    /// Logique d'interaction pour SliderBtn.xaml
    /// </summary>

    public partial class SliderBtn : UserControl, IDisposable
    {
        public SliderBtnViewModel ViewModel
        {
            get { return this.DataContext as SliderBtnViewModel; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// The DataContext must be set before Loaded priority runs, or ViewModel is null.
        /// </summary>
        public SliderBtn()
        {
            InitializeComponent();

            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => 
            { 
                // Reassigns ButtonState to itself so that its setter runs once the bindings are
                // live.
                ViewModel.ButtonState = ViewModel.ButtonState; 
            }));

            Unloaded += OnUnloaded;
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Released only once the item of this button has left (an ItemsControl disconnects the
            // DataContext before Unloaded): a button unloaded with its view model can come back.
            if (ViewModel == null) Dispose();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Unloaded -= OnUnloaded;

            // Only the dispatcher thread may touch MainLayout. A call from the finalizer thread
            // does nothing.
            if(Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    if (MainLayout.Children != null && MainLayout.Children.Count > 0)
                    {
                        MainLayout.Children.Clear();
                    }

                    this.ViewModel = null;

                    this.DataContext = null;
                }));
            }
        }
        #endregion

        /// <summary>
        /// Runs on the finalizer thread, where the access check fails, so this changes nothing.
        /// </summary>
        ~SliderBtn()
        {
            Dispose();
        }
    }
}

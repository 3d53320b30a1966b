using System;
using System.Windows;
using System.Windows.Controls;
using RallaTro.ViewModel.UiElements.Slider;

namespace RallaTro.View.UiElements.Slider
{
    /// <summary>
    ///     Interaction logic for SliderBtn.xaml
    /// </summary>
    public partial class SliderBtn : IDisposable
    {
        public SliderBtnViewModel ViewModel
        {
            get { return DataContext as SliderBtnViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        public SliderBtn()
        {
            InitializeComponent();

            // Reassigns the current ButtonState at Loaded priority so its setter runs again after
            // loading. ViewModel must be set by then.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded,
                 new Action(() => { ViewModel.ButtonState = ViewModel.ButtonState; }));

            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Released only once the item of this button has left (an ItemsControl disconnects the
            // DataContext before Unloaded): a button unloaded with its view model can come back.
            if (ViewModel == null) Dispose();
        }

        public void Dispose()
        {
            Unloaded -= OnUnloaded;
            
            // On the finalizer thread CheckAccess is false, so there only the Unloaded handler is
            // removed.
            if (Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(
                    new Action(() =>
                    {
                        if (MainLayout.Children != null && MainLayout.Children.Count > 0)
                        {
                            MainLayout.Children.Clear();
                        }
                        ViewModel = null;
                        DataContext = null;
                    }));
            }
        }

        // ReSharper disable once TooManyDeclarations
        ~SliderBtn()
        {
            Dispose();
        }
    }
}

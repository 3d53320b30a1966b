/*
 * Releases a project area sheet's visual content the first time it is unloaded.
 * InitializeComponent is queued on the dispatcher, so the named elements exist only once that
 * queued call has run. OnLoaded then swaps its Loaded hook for an Unloaded hook, and Unloaded
 * calls Dispose. Dispose works only on the dispatcher thread, where it disposes the image's
 * stream, detaches contents and clears both canvases before dropping the view model.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using Veldedor.ViewModel;

#endregion

namespace Veldedor.View
{
    /// <summary>
    ///     Logique d'interaction pour ProjectAreaSheet.xaml
    /// </summary>
    public partial class ProjectAreaSheet : IDisposable
    {
        public ProjectAreaSheetViewModel ViewModel {
            get { return DataContext as ProjectAreaSheetViewModel; }
            set { DataContext = value; }
        }

        public ProjectAreaSheet()
        {
            Dispatcher.InvokeAsync(InitializeComponent);
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Runs once, so later loads do not register Unloaded a second time.
            Loaded -= OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        public void Dispose()
        {
            if (Dispatcher.CheckAccess()) {
                // Dispatcher.Invoke called from the dispatcher thread runs this block inline,
                // before Dispose returns.
                Dispatcher.Invoke(new Action(() => {
                    Unloaded -= OnUnloaded;

                    if (ItemsControl != null) {
                        ItemsControl.RenderTransform = null;
                        ItemsControl.ItemsSource = null;
                        if (ItemsControl.Items.Count > 0) ItemsControl.Items.Clear();
                    }
                    ItemsControl = null;

                    if (SheetBg != null) SheetBg.Child = null;
                    SheetBg = null;

                    if (Image != null) {
                        var b = Image.Source as System.Windows.Media.Imaging.BitmapImage;
                        if (b != null && b.StreamSource != null) b.StreamSource.Dispose();
                        Image.Source = null;
                    }
                    Image = null;

                    if (MoreInfos != null) MoreInfos.DataContext = null;
                    MoreInfos = null;
                    if (InfoBtn != null) InfoBtn.DataContext = null;
                    InfoBtn = null;

                    if (SheetImg != null) {
                        SheetImg.RenderTransform = null;
                        SheetImg.Content = null;
                        if (SheetImg.Resources.Count > 0) SheetImg.Resources.Clear();
                    }
                    SheetImg = null;

                    SheetCanvas.Children.Clear();
                    MainCanvas.Children.Clear();

                    // Clears DataContext through the ViewModel setter.
                    ViewModel = null;
                }));
            }
        }

        /// <summary>
        /// Runs on the finalizer thread, where CheckAccess is false, so this call leaves the sheet
        /// untouched.
        /// </summary>
        ~ProjectAreaSheet()
        {
            Dispose();
        }
    }
}

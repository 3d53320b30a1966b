/*
 * Hosts a point-of-interest view whose DataContext is a PoiViewModel. Dispose, reached from
 * Unloaded or the finalizer, queues the clearing of the model, pictogram data and shape fill on
 * the dispatcher.
 */
using Veldedor.ViewModel.UiElements;
using System;
using System.Windows;
using System.Windows.Controls;
using Veldedor.Core.Model;

namespace Veldedor.View.Poi
{
    public partial class Poi : UserControl, IDisposable
    {
        public PoiViewModel ViewModel
        {
            // A direct cast, so a DataContext of another type throws here.
            get { return (PoiViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        public Poi()
        {
            this.InitializeComponent();
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        public void Dispose()
        {
            // Detaching first keeps a later unload from disposing again.
            this.Unloaded -= new RoutedEventHandler(OnUnloaded);
            // Queued on the dispatcher because these members belong to the UI thread.
            this.Dispatcher.InvokeAsync(() =>
            {
                ViewModel = null;
                DataContext = null;
                PoiPicto.Data = null;
                PoiShape.Fill = null;
            });
            
        }

        ~Poi()
        {
            // Dispose runs only when the finalizer is on the dispatcher's thread.
            if (Dispatcher.CheckAccess()) Dispose();
        }
    }
}

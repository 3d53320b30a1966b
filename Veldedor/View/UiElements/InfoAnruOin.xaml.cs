/*
 * Hosts an info panel that asks its view model to open once the control loads, and releases its
 * document and transform when unloaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Veldedor.ViewModel.UiElements;

namespace Veldedor.View.UiElements
{
	/// <summary>
	/// Logique d'interaction pour InfoAnruOin.xaml
	/// </summary>
	public partial class InfoAnruOin : UserControl, IDisposable
	{
		public InfoAnruOinViewModel ViewModel
		{
			get
			{
                return DataContext as InfoAnruOinViewModel;
			}
		}

	    public InfoAnruOin()
		{
			InitializeComponent();

			Unloaded += OnUnloaded;

            // Open is queued at Loaded priority, so it runs after the constructor returns; in the
            // designer it is skipped.
            if (!DesignerProperties.GetIsInDesignMode (this))
				Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => ViewModel.Open()));
        }

        private void OnBoundaryFeedBack(object sender, ManipulationBoundaryFeedbackEventArgs e)
	    {
	        // Marking boundary feedback handled stops it from routing on to parent elements.
	        e.Handled = true;
	    }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        public void Dispose()
		{
			// Unsubscribing first means a later unload will not run Dispose again.
			Unloaded -= OnUnloaded;

			Dispatcher.Invoke (() =>
				{
					if (InfoBlock != null && InfoBlock.Document != null)
					{
						InfoBlock.Document = null;
						InfoBlock = null;
					}

					RenderTransform = null;                      
				}
			);
		}
	}
}

/*
 * Defines a tab control with start and stop colors as dependency properties, a view model taken
 * from DataContext, and a default visual state entered once rendering begins; on unload or
 * finalization it empties its grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Veldedor.ViewModel.UiElements;

namespace Veldedor.View.UiElements
{
	/// <summary>
	/// Logique d'interaction pour InfoTab.xaml
	/// </summary>
	public partial class InfoTab : IDisposable
	{
		/// <summary>
		/// Both colors default to new Color(), with every channel zero.
		/// </summary>
		public static readonly DependencyProperty StartColorProperty =
			DependencyProperty.Register("StartColor", typeof (Color), typeof (InfoTab), new PropertyMetadata(new Color()));

		public Color StartColor
		{
			get { return (Color) GetValue(StartColorProperty); }
			set { SetValue(StartColorProperty, value); }
		}

		public static readonly DependencyProperty StopColorProperty =
			DependencyProperty.Register("StopColor", typeof (Color), typeof (InfoTab), new PropertyMetadata(new Color()));

		public Color StopColor
		{
			get { return (Color)GetValue(StopColorProperty); }
			set { SetValue(StopColorProperty, value); }
		}

		public SheetTabViewModel ViewModel
		{
			get { return DataContext as SheetTabViewModel; } 
			set { DataContext = value; }
		}

		public InfoTab()
		{
			InitializeComponent();
			// Queued at Render priority, after construction; passing false applies OnDefault
			// without playing transitions.
			Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
			{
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
			// Clearing runs only on the dispatcher thread, and a second call finds grid null and
			// skips it.
			if (Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke (new Action(() =>
				{
					if (grid != null && grid.Children != null && grid.Children.Count > 0)
					{
						grid.Children.Clear();
					}
					grid = null;
				}));
			}			
		}
		~InfoTab()
		{
			Dispose();
		}
	}
}

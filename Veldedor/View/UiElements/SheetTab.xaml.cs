/*
 * Defines a sheet tab that re-applies its view model's button state and enters its default visual
 * state once rendering begins, then on unload or finalization detaches and clears its visuals and
 * data context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Veldedor.ViewModel.UiElements;

namespace Veldedor.View.UiElements
{
	/// <summary>
	/// Logique d'interaction pour SheetTab.xaml
	/// </summary>
	public partial class SheetTab : IDisposable
	{

		public SheetTabViewModel ViewModel
		{
			get { return DataContext as SheetTabViewModel; } 
			set { DataContext = value; }
		}

		public SheetTab()
		{
			InitializeComponent();
			Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
			{
				// Assigning ButtonState to itself sends the current value back through the view
				// model's setter.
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
			if (Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke (new Action(() =>
				{
					Unloaded -= OnUnloaded;

					if (Rectangle != null)
					{
						Rectangle.Background = null;
						Rectangle.CornerRadius = new CornerRadius();
					}

					Rectangle = null;

					Path.Data = null;
					// The ViewModel setter also writes DataContext, so both lines clear the same
					// property.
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

/*
 * Creates a new FiltersViewModel as the view's DataContext and queues its Initialize call at
 * Loaded priority, so it runs after the constructor returns and pending layout work is done.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Veldedor.ViewModel;

#endregion

namespace Veldedor.View
{
    /// <summary>
    ///     Logique d'interaction pour Filters.xaml
    /// </summary>
    public partial class Filters
    {
        public FiltersViewModel ViewModel {
            get { return DataContext as FiltersViewModel; }
            set { DataContext = value; }
        }

        public Filters()
        {
            InitializeComponent();

            ViewModel = new FiltersViewModel();

            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => ViewModel.Initialize()));
        }
    }
}

/*
 * Code-behind for a selector control whose ViewModel property reads and writes the DataContext as
 * a SelectorViewModel.
 */
using Veldedor.ViewModel.UiElements.Selector;

using System.Windows.Controls;

namespace Veldedor.View.UiElements.Selector
{
    /// <summary>
    /// Logique d'interaction pour Selector.xaml
    /// </summary>
    public partial class Selector : UserControl
    {
        public SelectorViewModel ViewModel
        {
            // Returns null when the DataContext is unset or is not a SelectorViewModel.
            get { return this.DataContext as SelectorViewModel; }
            set { this.DataContext = value; }
        }

        public Selector()
        {
            InitializeComponent();
        }
    }
}

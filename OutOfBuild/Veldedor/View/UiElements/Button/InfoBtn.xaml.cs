/*
 * Code-behind for a button control that exposes its DataContext as a typed view model.
 */
using System.Windows.Controls;
using Veldedor.ViewModel.UiElements;

namespace Veldedor.View.UiElements.Button
{
    public partial class InfoBtn : UserControl
    {
        public PoiViewModel ViewModel
        {
            // Yields null for any DataContext that is not a PoiViewModel.
            get { return DataContext as PoiViewModel; }
            set { DataContext = value; }
        }

        public InfoBtn()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for an info button whose typed ViewModel property reads and writes its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Veldedor.ViewModel.UiElements;

namespace Veldedor.View.UiElements.Button
{
    public partial class InfoBtn : UserControl
    {
        public PoiViewModel ViewModel
        {
            // The "as" cast returns null when the DataContext is missing or of another type.
            get { return this.DataContext as PoiViewModel; }
            set { this.DataContext = value; }
        }

        public InfoBtn()
        {
            this.InitializeComponent();
        }
    }
}

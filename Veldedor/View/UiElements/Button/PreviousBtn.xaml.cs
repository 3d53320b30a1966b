/*
 * Code-behind for a "previous" button control; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Veldedor.View.UiElements.Button
{
    public partial class PreviousBtn : UserControl
    {
        public PreviousBtn()
        {
            this.InitializeComponent();
        }
    }
}

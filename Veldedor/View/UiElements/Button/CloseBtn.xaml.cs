/*
 * Code-behind for a close button control; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Veldedor.View.UiElements.Button
{
    public partial class CloseBtn : UserControl
    {
        public CloseBtn()
        {
            this.InitializeComponent();
        }
    }
}

/*
 * Code-behind for a zoom button control; its constructor only loads the markup defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Veldedor.View.UiElements.Button
{
    /// <summary>
    /// Logique d'interaction pour ZoomBtn.xaml
    /// </summary>
    public partial class ZoomBtn : UserControl
    {
        public ZoomBtn()
        {
            this.InitializeComponent();
        }
    }
}

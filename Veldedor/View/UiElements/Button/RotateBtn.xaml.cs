/*
 * Code-behind for a rotate button control; its constructor only loads the markup defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Veldedor.View.UiElements.Button
{
    /// <summary>
    /// Logique d'interaction pour RotateBtn.xaml
    /// </summary>
    public partial class RotateBtn : UserControl
    {
        public RotateBtn()
        {
            this.InitializeComponent();
        }
    }
}

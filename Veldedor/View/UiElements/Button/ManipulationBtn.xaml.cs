/*
 * Code-behind for a manipulation button control; its constructor only loads the markup defined in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Veldedor.View.UiElements.Button
{
    /// <summary>
    /// Logique d'interaction pour ManipulationBtn.xaml
    /// </summary>
    public partial class ManipulationBtn : UserControl
    {
        public ManipulationBtn()
        {
            InitializeComponent();
        }
    }
}

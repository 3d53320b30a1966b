using System.Windows;
using System.Windows.Controls;

namespace Veldedor.View.UiElements.Button
{
    /// <summary>
    ///     Logique d'interaction pour ZoomBtn.xaml
    /// </summary>
    public partial class ZoomBtn : UserControl
    {
        /// <summary>
        /// Loads the zoom button, whose one state group also holds the back states.
        /// </summary>
        public ZoomBtn()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace Veldedor.View.UiElements.Button
{
    /// <summary>
    ///     Logique d'interaction pour RotateBtn.xaml
    /// </summary>
    public partial class RotateBtn : UserControl
    {
        /// <summary>
        /// Loads the rotate button layout with its Default and Press states.
        /// </summary>
        public RotateBtn()
        {
            InitializeComponent();
        }
    }
}

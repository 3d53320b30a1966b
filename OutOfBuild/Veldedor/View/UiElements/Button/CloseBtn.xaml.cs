using System.Windows;
using System.Windows.Controls;

namespace Veldedor.View.UiElements.Button
{
    /// <summary>
    ///     Logique d'interaction pour CloseBtn.xaml
    /// </summary>
    public partial class CloseBtn : UserControl
    {
        /// <summary>
        /// Builds the close button from its XAML; the control has no code-side behaviour of its
        /// own.
        /// </summary>
        public CloseBtn()
        {
            InitializeComponent();
        }
    }
}

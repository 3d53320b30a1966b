using System.Windows.Controls;

namespace Veldedor.View.UiElements.Button
{
    /// <summary>
    /// Logique d'interaction pour BackBtn.xaml
    /// </summary>
    public partial class BackBtn : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML layout.
        /// </summary>
        public BackBtn()
        {
            InitializeComponent();
        }
    }
}

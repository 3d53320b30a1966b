/*
 * Code-behind for a button control; its constructor only builds the tree declared in its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Veldedor.View.UiElements.Button
{
    /// <summary>
    ///     Logique d'interaction pour PreviousBtn.xaml
    /// </summary>
    public partial class PreviousBtn : UserControl
    {
        public PreviousBtn()
        {
            InitializeComponent();
        }
    }
}

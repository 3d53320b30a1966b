/*
 * Code-behind for a button control whose constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Veldedor.View.UiElements.Button
{
    public partial class ManipulationBtn : UserControl
    {
        public ManipulationBtn()
        {
            InitializeComponent();
        }
    }
}

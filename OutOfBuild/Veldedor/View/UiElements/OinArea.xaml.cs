/*
 * Code-behind for the OinArea user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Veldedor.View.UiElements
{
    public partial class OinArea : UserControl
    {
        public OinArea()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the Pulse user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Veldedor.View.UiElements
{
    public partial class Pulse : UserControl
    {
        public Pulse()
        {
            InitializeComponent();
        }
    }
}

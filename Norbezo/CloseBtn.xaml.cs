/*
 * WPF user-control code-behind that adds no logic beyond loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Button = System.Windows.Controls.Button;
using Clipboard = System.Windows.Clipboard;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Point = System.Windows.Point;

namespace Norbezo
{
    public partial class CloseBtn : UserControl
    {
        public CloseBtn()
        {
            // Builds the elements declared in XAML; without this call the control shows nothing.
            InitializeComponent();
        }
    }
}

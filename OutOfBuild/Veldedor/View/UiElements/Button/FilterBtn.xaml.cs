/*
 * Code-behind for a button control that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Veldedor.View.UiElements.Button
{
    public partial class FilterBtn : UserControl
    {
        public FilterBtn()
        {
            InitializeComponent();
        }
    }
}

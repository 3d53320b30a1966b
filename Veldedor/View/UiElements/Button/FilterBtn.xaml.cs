/*
 * Code-behind for a filter button control; its constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Veldedor.Core.Helpers;
using Veldedor.Model;

namespace Veldedor.View.UiElements.Button
{
    public partial class FilterBtn : UserControl
    {
        public FilterBtn()
        {
            this.InitializeComponent();
        }
    }
}

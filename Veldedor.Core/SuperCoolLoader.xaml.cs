/*
 * Code-behind for a XAML user control whose constructor only loads its markup through
 * InitializeComponent and adds no other logic.
 */
#region

using System.Windows;
using System.Windows.Controls;

#endregion

namespace Veldedor.Core
{
    /// <summary>
    /// Interaction logic for SuperCoolLoader.xaml
    /// </summary>
    public partial class SuperCoolLoader : UserControl
    {
        public SuperCoolLoader()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a XAML user control that only loads its markup through InitializeComponent and
 * adds no behaviour of its own.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

#endregion

namespace Veldedor.Core.View
{
    /// <summary>
    /// Interaction logic for Loader.xaml
    /// </summary>
    public partial class Loader : UserControl
    {
        public Loader()
        {
            InitializeComponent();
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Veldedor.Core.Events;
using Veldedor.Core.Model.Events;

namespace Veldedor.View.UiElements.Button
{
    public partial class PreviousBtn : UserControl
    {
        public PreviousBtn()
        {
            // Loads the XAML shape, pictogram and press/default visual states.
            this.InitializeComponent();
        }
    }
}

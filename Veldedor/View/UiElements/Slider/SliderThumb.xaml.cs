using System.Windows.Controls;

namespace Veldedor.View.UiElements.Slider
{
    /// <summary>
    /// Logique d'interaction pour SliderThumb.xaml
    /// </summary>
    public partial class SliderThumb : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML layout.
        /// </summary>
        public SliderThumb()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace Veldedor.View.UiElements.Slider
{
    /// <summary>
    /// Logique d'interaction pour SliderBar.xaml
    /// </summary>
    public partial class SliderBar : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML layout.
        /// </summary>
        public SliderBar()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace Veldedor.View.UiElements.Slider
{
    /// <summary>
    /// Logique d'interaction pour SliderBarStraight.xaml
    /// </summary>
    public partial class SliderBarStraight : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML layout for the straight bar.
        /// </summary>
        public SliderBarStraight()
        {
            InitializeComponent();
        }
    }
}

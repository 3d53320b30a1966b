namespace RallaTro.View.UiElements.Slider
{
    /// <summary>
    /// Logique d'interaction pour SliderBarStraight.xaml
    /// </summary>
    public partial class SliderBarStraight
    {
        /// <summary>
        /// Markup-only control whose content comes entirely from SliderBarStraight.xaml.
        /// </summary>
        public SliderBarStraight()
        {
            InitializeComponent();
        }
    }
}

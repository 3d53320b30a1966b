namespace RallaTro.View.UiElements.Slider
{
    /// <summary>
    /// Logique d'interaction pour SliderBar.xaml
    /// </summary>
    public partial class SliderBar
    {
        /// <summary>
        /// Markup-only control whose content comes entirely from SliderBar.xaml.
        /// </summary>
        public SliderBar()
        {
            InitializeComponent();
        }
    }
}

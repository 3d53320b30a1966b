namespace RallaTro.View.UiElements.Slider
{
    /// <summary>
    /// Logique d'interaction pour SliderThumb.xaml
    /// </summary>
    public partial class SliderThumb
    {
        /// <summary>
        /// Markup-only control whose content comes entirely from SliderThumb.xaml.
        /// </summary>
        public SliderThumb()
        {
            InitializeComponent();
        }
    }
}

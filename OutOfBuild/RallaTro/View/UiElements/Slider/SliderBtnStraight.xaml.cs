/*
 * A slider button control that takes its view model from DataContext and, once loaded, assigns the
 * view model's ButtonState back to itself.
 */
using System.Windows.Controls;
using RallaTro.ViewModel.UiElements.Slider;

namespace RallaTro.View.UiElements.Slider
{
    public partial class SliderBtnStraight : UserControl
    {
        /// <summary>
        /// Null whenever DataContext is not a SliderBtnViewModel.
        /// </summary>
        public SliderBtnViewModel ViewModel => DataContext as SliderBtnViewModel;

        public SliderBtnStraight()
        {
            InitializeComponent();
            // Queued at Loaded priority so it runs after construction, when DataContext can
            // already be set.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, (System.Action)(() => ViewModel.ButtonState = ViewModel.ButtonState));
        }
    }
}

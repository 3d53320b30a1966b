/*
 * A zoom toggle whose only behavior is to flip ButtonState between Default and Pressed on each
 * touch.
 */
using Veldedor.Core.Model;
using Veldedor.Model;

namespace Veldedor.ViewModel.UiElements.Button
{
    public class ZoomBtnViewModel : BaseButtonViewModel
    {

        protected override void OnTouch()
        {
            ButtonState = ButtonState == EButtonState.Default ? EButtonState.Pressed : EButtonState.Default;
        }
    }
}

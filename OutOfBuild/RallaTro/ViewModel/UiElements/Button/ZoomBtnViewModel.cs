/*
 * Zoom button that only flips ButtonState between Default and Pressed on each touch.
 */
using RallaTro.Model;

namespace RallaTro.ViewModel.UiElements.Button
{
	public class ZoomBtnViewModel : BaseButtonViewModel
	{
		protected override void OnTouch()
		{
			ButtonState = ButtonState == EButtonState.Default ? EButtonState.Pressed : EButtonState.Default;
		}
	}
}

/*
 * Base of the touch buttons: the constructor binds TouchCommand to OnTouch, which each subclass
 * overrides, and ButtonState raises change notification when set.
 */
using RallaTro.Model;
using Microsoft.Practices.Prism.Commands;

namespace RallaTro.ViewModel.UiElements.Button
{
	public abstract class BaseButtonViewModel : BaseViewModel
	{
		private EButtonState _buttonState = EButtonState.Default;
		public EButtonState ButtonState
		{
			get { return _buttonState; }
			set { _buttonState = value; OnPropertyChanged("ButtonState"); }
		}

		protected BaseButtonViewModel()
		{
			TouchCommand = new DelegateCommand(OnTouch);
		}

		protected abstract void OnTouch();
	}
}

/*
 * Base for touchable button view models: the constructor wires TouchCommand to the subclass's
 * OnTouch, and ButtonState holds the pressed or default look that each subclass toggles or leaves
 * to its owner.
 */
using Microsoft.Practices.Prism.Commands;
using Veldedor.Model;

namespace Veldedor.ViewModel.UiElements.Button
{
    public abstract class BaseButtonViewModel : BaseViewModel
    {
        protected abstract void OnTouch();
        
        private EButtonState _buttonState = EButtonState.Default;
        public EButtonState ButtonState
        {
            get { return _buttonState; }
            set
            {
                _buttonState = value;
                OnPropertyChanged("ButtonState");
            }
        }

        protected BaseButtonViewModel()
        {
            TouchCommand = new DelegateCommand(OnTouch);
        }

    }
}

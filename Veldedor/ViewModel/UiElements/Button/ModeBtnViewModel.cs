/*
 * A mode toggle that flips ButtonState on each touch and then raises TouchEvent, so handlers
 * already see the new state. Mode and Text are only stored and announced for bindings.
 */
using System;
using Veldedor.Core.Model;
using Veldedor.Model;

namespace Veldedor.ViewModel.UiElements.Button
{
        public class ModeBtnViewModel : BaseButtonViewModel
        {
            private string _text = "ANRU";

            public event EventHandler TouchEvent;

            public string Text
            {
                get { return _text; }
                set
                {
                    _text = value;
                    OnPropertyChanged("Text");
                }
            }

            private EMode _mode;
            public EMode Mode {
                get { return _mode; }
                set
                {
                    _mode = value;
                    OnPropertyChanged("Mode");
                }
            }
            
            protected override void OnTouch()
            {
                // Any state other than Default goes back to Default, so a second touch undoes the
                // first.
                ButtonState = ButtonState == EButtonState.Default ? EButtonState.Pressed : EButtonState.Default;

                if (TouchEvent != null)
                    TouchEvent(this, new EventArgs());
            }
        }
}

/*
 * A selector entry that only reports touches through TouchEvent. Its ButtonState is set by
 * SelectorViewModel.OnSelection, which presses the selected item and resets the others.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using Veldedor.ViewModel.UiElements.Button;

namespace Veldedor.ViewModel.UiElements.Selector
{
    public class SelectorItemViewModel : BaseButtonViewModel
    {
        public event EventHandler TouchEvent = null;

        public SelectorItemViewModel() : base()
        {
            TouchCommand = new DelegateCommand(OnTouch);
        }

        protected override void OnTouch()
        {
            if (TouchEvent != null) 
                TouchEvent(this,new EventArgs());
        }

    }
}

/*
 * Selector slot button: its touch command raises TouchEvent, which SelectorViewModel hooks to
 * publish the slot as selected; nothing is raised when no handler is attached.
 */
using System;
using RallaTro.ViewModel.UiElements.Button;
using Microsoft.Practices.Prism.Commands;

namespace RallaTro.ViewModel.UiElements.Selector
{
    public class SelectorItemViewModel : BaseButtonViewModel
    {
        public event EventHandler TouchEvent;

        public SelectorItemViewModel()
        {
            TouchCommand = new DelegateCommand(OnTouch);
        }
        
        protected override void OnTouch()
        {
            if (TouchEvent!=null)
            {
                TouchEvent(this, new EventArgs()); 
            }
        }
    }
}

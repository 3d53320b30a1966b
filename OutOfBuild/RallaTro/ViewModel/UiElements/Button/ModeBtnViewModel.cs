/*
 * Mode toggle button: each touch flips ButtonState between Default and Pressed, then raises
 * TouchEvent, so handlers read the new state.
 */
using System;
using RallaTro.Core.Model;
using RallaTro.Model;

namespace RallaTro.ViewModel.UiElements.Button
{
	public class ModeBtnViewModel : BaseButtonViewModel
	{
		public event EventHandler TouchEvent;

		private string _text = "ANRU";
		private EMode _mode;

		public string Text
		{
			get { return _text; }
			set { _text = value; OnPropertyChanged("Text"); }
		}

	

		public EMode Mode
		{
			get { return _mode; }
			set { _mode = value; OnPropertyChanged("Mode"); }
		}

		protected override void OnTouch()
		{
			ButtonState = ButtonState == EButtonState.Default ? EButtonState.Pressed : EButtonState.Default;
			if (TouchEvent != null) TouchEvent(this, new EventArgs());
		}
	}
}

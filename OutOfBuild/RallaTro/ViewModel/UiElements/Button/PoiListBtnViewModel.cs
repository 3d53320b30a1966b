/*
 * List entry button that forwards a touch as TouchEvent unless IsManipulated is set; the flag is
 * cleared on every touch, so a set flag swallows only the next touch.
 */
using System;
using RallaTro.Core.Model;

namespace RallaTro.ViewModel.UiElements.Button
{
	public class PoiListBtnViewModel : BaseButtonViewModel
	{
		public event EventHandler TouchEvent;

		private string _title;
		private EPoiPicto _type;

		public string Title
		{
			get { return _title; }
			set { _title = value; OnPropertyChanged("Title"); }
		}

		public EPoiPicto Type
		{
			get { return _type; }
			set { _type =value ;OnPropertyChanged("Type");}
		}

		public bool IsManipulated { get; set; }


		protected override void OnTouch()
		{
			if (!IsManipulated)
			{
				if (TouchEvent != null) TouchEvent(this, new EventArgs());
			}
			IsManipulated = false;

		}
	}
}

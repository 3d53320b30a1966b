/*
 * Holds the four category filter buttons, each carrying its own PoiViewModel whose PoiType is set
 * through the button's Type. Initialize presses the PoiViewModel inside every button, not the
 * button's own ButtonState. Touching a button then toggles that button and publishes a filter
 * event for its category.
 */
using System.Windows;
using RallaTro.Core.Model;
using RallaTro.Model;
using RallaTro.ViewModel.UiElements.Button;

namespace RallaTro.ViewModel
{
	public class FiltersViewModel : BaseViewModel
	{
		/// <summary>
		/// CornerRadius takes top-left, top-right, bottom-right, bottom-left, so this button gets
		/// the rounded top-right corner and the logement button below gets the top-left one.
		/// </summary>
		private FilterBtnViewModel _equBtn = new FilterBtnViewModel { CornerRadius = new CornerRadius(0,5,0,0), Text = "EQUIPEMENTS", Type =  EPoiPicto.EQU};
		private FilterBtnViewModel _logBtn = new FilterBtnViewModel { CornerRadius = new CornerRadius(5, 0, 0, 0), Text = "LOGEMENTS", Type = EPoiPicto.LOG };
		private FilterBtnViewModel _mobBtn = new FilterBtnViewModel { CornerRadius = new CornerRadius(0, 0, 0, 0), Text = "MOBILITE", Type = EPoiPicto.MOB };
		private FilterBtnViewModel _ecoBtn = new FilterBtnViewModel { CornerRadius = new CornerRadius(0, 0, 0, 0), Text = "ECONOMIE", Type = EPoiPicto.ECO };

		public FilterBtnViewModel LogBtn
		{
			get { return _logBtn; }
			set { _logBtn = value; OnPropertyChanged("LogBtn"); }
		}

		public FilterBtnViewModel MobBtn
		{
			get { return _mobBtn; }
			set { _mobBtn = value; OnPropertyChanged("MobBtn"); }
		}

		public FilterBtnViewModel EcoBtn
		{
			get { return _ecoBtn; }
			set { _ecoBtn = value; OnPropertyChanged("EcoBtn"); }
		}

		public FilterBtnViewModel EquBtn
		{
			get { return _equBtn; }
			set { _equBtn = value; OnPropertyChanged("EquBtn"); }
		}

		public void Initialize()
		{
		EquBtn.PoiViewModel.ButtonState = EButtonState.Pressed;
		MobBtn.PoiViewModel.ButtonState = EButtonState.Pressed;
		LogBtn.PoiViewModel.ButtonState = EButtonState.Pressed;
		EcoBtn.PoiViewModel.ButtonState = EButtonState.Pressed;
		}
	}
}

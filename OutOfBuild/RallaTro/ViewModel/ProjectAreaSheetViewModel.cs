/*
 * Drives a tabbed sheet for one area: three info screens (general, ANRU, OIN) and four POI
 * category screens, with CurrentScreen naming the one shown and ColorBrush its colour. The tabs in
 * SheetBtnCollection and InfoBtn raise TouchEvent into one handler, which updates the pressed
 * states and calls SetNewScreen. SetNewScreen picks the screen and colour, hands the slideshow
 * state over through ProcessPoiScreen and toggles POI selection on the screens involved.
 * Initialize wires the tabs once they and the screens are assigned, and Release unwires them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using RallaTro.Core.Model;
using RallaTro.ViewModel.UiElements;
using Microsoft.Practices.Prism.Commands;

namespace RallaTro.ViewModel
{
	public class ProjectAreaSheetViewModel : BaseViewModel
	{
		public int PoiCount { get; set; }
		private ObservableCollection<SheetTabViewModel> _sheetBtnCollection;


		private SolidColorBrush _colorBrush;
		private SheetTabViewModel _infoBtn  = new SheetTabViewModel { ButtonType = EPoiPicto.INFO };
		/// <summary>
		/// The info tab's POI view model starts pressed; TouchCommand sets it to Default and Reset
		/// presses it again.
		/// </summary>
		private PoiViewModel _infoBtnViewModel = new PoiViewModel { ButtonState = Model.EButtonState.Pressed, DataModel = new Model.ProjectModel { PoiType = EPoiPicto.EQU }, PoiType = EPoiPicto.EQU };

		private BaseViewModel _currentScreen;
		private InfoScreenViewModel _anruScreen;

		private InfoScreenViewModel _oinScreen;

		//Info
		private InfoScreenViewModel _infoScreen;
		private SheetScreenViewModel _economieScreen;
		private SheetScreenViewModel _mobiliteScreen;
		private SheetScreenViewModel _equipementScreen;
		private SheetScreenViewModel _logementScreen;
		private string _areaTitle;
		private SolidColorBrush _areaColor;
		public SolidColorBrush AreaColor
		{
			get { return _areaColor; }
			set { _areaColor = value; OnPropertyChanged("AreaColor"); }
		}

		public string AreaTitle
		{
			get { return _areaTitle; }
			set { _areaTitle = value;OnPropertyChanged("AreaTitle"); }
		}

		public InfoScreenViewModel AnruScreen
		{
			get { return _anruScreen; }
			set { _anruScreen = value; OnPropertyChanged("AnruScreen"); }
		}

		public InfoScreenViewModel OinScreen
		{
			get { return _oinScreen; }
			set { _oinScreen = value; OnPropertyChanged("OinScreen"); }
		}

		public InfoScreenViewModel InfoScreen
		{
			get { return _infoScreen; }
			set { _infoScreen = value;OnPropertyChanged("InfoScreen"); }
		}

		//Economie
		public SheetScreenViewModel EconomieScreen
		{
			get { return _economieScreen; }
			set { _economieScreen = value; OnPropertyChanged("EconomieScreen"); }
		}

		//Mobilité
		public SheetScreenViewModel MobiliteScreen
		{
			get { return _mobiliteScreen; }
			set { _mobiliteScreen = value; OnPropertyChanged("MobiliteScreen"); }
		}

		//Equipement
		public SheetScreenViewModel EquipementScreen
		{
			get { return _equipementScreen; }
			set { _equipementScreen = value; OnPropertyChanged("EquipementScreen"); }
		}

		//Logement
		public SheetScreenViewModel LogementScreen
		{
			get { return _logementScreen; }
			set { _logementScreen = value; OnPropertyChanged("LogementScreen"); }
		}

		public BaseViewModel CurrentScreen
		{
			get { return _currentScreen; }
			set { _currentScreen = value; OnPropertyChanged("CurrentScreen"); }
		}

		public PoiViewModel InfoBtnViewModel
		{
			get { return _infoBtnViewModel; }
			set { _infoBtnViewModel = value; OnPropertyChanged("InfoBtnViewModel"); }
		}

		public SolidColorBrush ColorBrush
		{
			get { return _colorBrush; }
			set { _colorBrush = value;OnPropertyChanged("ColorBrush"); }
		}

		public ObservableCollection<SheetTabViewModel> SheetBtnCollection
		{
			get { return _sheetBtnCollection; }
			set { _sheetBtnCollection = value;OnPropertyChanged("SheetBtnCollection"); }
		}
		public SheetTabViewModel InfoBtn
		{
			get { return _infoBtn; }
			set { _infoBtn = value;OnPropertyChanged("InfoBtn"); }
		}

		public ProjectAreaSheetViewModel()
		{
			// Points CurrentScreen at whatever InfoScreen holds at construction; Initialize
			// repeats this once the screens are assigned.
			CurrentScreen = InfoScreen;
			TouchCommand = new DelegateCommand(OnStateButtonTouch);
		}

		private void OnStateButtonTouch()
		{
			InfoBtnViewModel.ButtonState = Model.EButtonState.Default;
		}
		/// <summary>
		/// Undoes the subscriptions made by Initialize and empties the tab collection, so those tab
		/// view models stop driving this sheet; SheetBtnCollection must be set.
		/// </summary>
		public void Release()
		{
			foreach (var button in SheetBtnCollection)
			{
				button.TouchEvent -= SheetBtnViewModelOnTouchEvent;
			}
			_infoBtn.TouchEvent -= SheetBtnViewModelOnTouchEvent;
			SheetBtnCollection.Clear();
		}
		/// <summary>
		/// Expects SheetBtnCollection, AreaColor and the screens to be assigned first. Tabs and the
		/// info tab are wired only when at least one tab exists; each call adds one more
		/// subscription, so pair it with Release.
		/// </summary>
		public void Initialize()
		{
			if (SheetBtnCollection != null && SheetBtnCollection.Count > 0)
			{
				foreach (var button in SheetBtnCollection)
				{
					button.TouchEvent += SheetBtnViewModelOnTouchEvent;
				}
				_infoBtn.TouchEvent += SheetBtnViewModelOnTouchEvent;
				ColorBrush = AreaColor;
				// The last tab takes the rounded top-right corner, given CornerRadius order
				// top-left, top-right, bottom-right, bottom-left.
				SheetBtnCollection.Last().CornerRadius = new System.Windows.CornerRadius(0, 5, 0, 0);
			}

			// The info tab colours follow the area colour whether or not other tabs exist, and
			// each Initialize ends on the info screen.
			InfoBtn.SetStartandEndColor(AreaColor);
			CurrentScreen = InfoScreen;


		}

		/// <summary>
		/// Shared by every tab: ignores touches while the shown sheet screen is animating, presses
		/// the sender, resets every other tab and the info tab by reference comparison, then
		/// switches screen.
		/// </summary>
		private void SheetBtnViewModelOnTouchEvent(object sender, EventArgs eventArgs)
		{
			var sheetScreen = CurrentScreen as SheetScreenViewModel;
			if (sheetScreen != null && sheetScreen.Animating) return;
			var senderTab = sender as SheetTabViewModel;
			if (senderTab != null) senderTab.ButtonState = Model.EButtonState.Pressed;
			foreach (var button in SheetBtnCollection)
			{
				if (sender != button) button.ButtonState = Model.EButtonState.Default;
			}

			if (_infoBtn != sender) _infoBtn.ButtonState = Model.EButtonState.Default;

			SetNewScreen(senderTab);
		}

		private void SetNewScreen(SheetTabViewModel sheetBtnViewModel)
		{
			// The old screen's POIs are deselected once another screen is shown, so tapping the
			// current tab keeps its selection.
			var oldScreen = CurrentScreen as SheetScreenViewModel;

			// Each tab type maps to one screen and one fixed colour string; touching the tab of
			// the screen already shown returns early, so its selection and slideshow are left
			// alone. Info uses the area colour, while ANRU and OIN share the same colour string.
			switch (sheetBtnViewModel.ButtonType)
			{
				case EPoiPicto.ECO:
					if (Equals(CurrentScreen, EconomieScreen)) return;
					ProcessPoiScreen(EconomieScreen, (SolidColorBrush)new BrushConverter().ConvertFrom("#876BC6"));
					break;
				case EPoiPicto.EQU:
					if (Equals(CurrentScreen, EquipementScreen)) return;
					ProcessPoiScreen(EquipementScreen, (SolidColorBrush)new BrushConverter().ConvertFrom("#1CACE4"));
					break;
				case EPoiPicto.INFO:
					if (Equals(CurrentScreen, InfoScreen)) return;
					ProcessInfoScreen(InfoScreen, AreaColor);
					break;
				case EPoiPicto.LOG:
					if (Equals(CurrentScreen, LogementScreen)) return;
					ProcessPoiScreen(LogementScreen, (SolidColorBrush)new BrushConverter().ConvertFrom("#A0AE00"));
					break;
				case EPoiPicto.MOB:
					if (Equals(CurrentScreen, MobiliteScreen)) return;
					ProcessPoiScreen(MobiliteScreen, (SolidColorBrush)new BrushConverter().ConvertFrom("#F5B84F"));
					break;
				case EPoiPicto.ANRU:
					if (Equals(CurrentScreen, AnruScreen)) return;
					ProcessInfoScreen(AnruScreen, (SolidColorBrush)new BrushConverter().ConvertFrom("#8a9fa4"));
					break;
				case EPoiPicto.OIN:
					if (Equals(CurrentScreen, OinScreen)) return;
					ProcessInfoScreen(OinScreen, (SolidColorBrush)new BrushConverter().ConvertFrom("#8a9fa4"));
					break;
			}
			SetPoiSelection(oldScreen, false);


		}

		/// <summary>
		/// Info-type screens only recolour the sheet and become current; they have no POIs or
		/// slideshow to update.
		/// </summary>
		private void ProcessInfoScreen(InfoScreenViewModel infoScreen, SolidColorBrush areaColor)
		{
			ColorBrush = areaColor;
			CurrentScreen = infoScreen;
		}

		/// <summary>
		/// Opens a POI screen: marks its POIs as tab-selected and starts or stops its slideshow
		/// from the pressed state it ends up showing.
		/// </summary>
		private void ProcessPoiScreen(SheetScreenViewModel sheetScreenViewModel, SolidColorBrush screenColor)
		{
			ColorBrush = screenColor;
			SetPoiSelection(sheetScreenViewModel, true);

			// The pressed state carries over from the previous sheet screen, so a paused slideshow
			// stays paused across tabs; the selector then follows that state.
			var sheetScreen = CurrentScreen as SheetScreenViewModel;
			if (sheetScreen != null) sheetScreenViewModel.ButtonState = sheetScreen.ButtonState;

			if (sheetScreenViewModel.ButtonState == Model.EButtonState.Default)
			{
				sheetScreenViewModel.StartSelector();
			}
			else
			{
				sheetScreenViewModel.StopSelector();
			}
			// CurrentScreen is replaced last because the lines above read the previous screen
			// through it.
			CurrentScreen = sheetScreenViewModel;
		}

		/// <summary>
		/// Sets TabSelected on every POI of the screen and lets each recompute its opacity; a null
		/// screen, as when leaving an info screen, or one without POIs is skipped.
		/// </summary>
		private void SetPoiSelection(SheetScreenViewModel screen, bool opening)
		{
			if (screen == null || screen.PoiCollection == null) return;

			foreach (var poiViewModel in screen.PoiCollection)
			{
				poiViewModel.TabSelected = opening;
				poiViewModel.CheckPoiOpacity();
			}
		}

		/// <summary>
		/// Presses the info tab's POI view model again, the state it starts in.
		/// </summary>
		public void Reset()
		{
			InfoBtnViewModel.ButtonState = Model.EButtonState.Pressed;
		}
	}
}

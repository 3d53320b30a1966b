/*
 * Drives a project area's tabbed sheet: a row of theme tabs plus a separate info tab, each touch
 * switching which screen the area shows. Initialize subscribes every tab's TouchEvent to one
 * handler, and Release unsubscribes them and empties the tab list, so the two are meant to be
 * called in pairs. A touch presses the touched tab and resets the others, then SetNewScreen picks
 * one of three info screens or four theme sheet screens by the tab's ButtonType. It sets
 * ColorBrush to that screen's colour and updates CurrentScreen. Moving between theme screens
 * carries the slideshow pause state over and moves TabSelected from the outgoing screen's POIs to
 * the incoming one's.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Veldedor.Model;
using Veldedor.Model.Event;
using Veldedor.Core.Model;
using Veldedor.ViewModel.UiElements;
using Veldedor.ViewModel.UiElements.Selector;

namespace Veldedor.ViewModel
{
    public class ProjectAreaSheetViewModel : BaseViewModel
    {
        private ObservableCollection<SheetTabViewModel> _sheetBtnCollection;
        private SolidColorBrush _colorBrush;
        /// <summary>
        /// Typed as BaseViewModel because it holds either an InfoScreenViewModel or a
        /// SheetScreenViewModel; code that needs sheet behaviour tests it with "as".
        /// </summary>
        private BaseViewModel _currentScreen;
        private InfoScreenViewModel _anruScreen;
        private InfoScreenViewModel _oinScreen;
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
            set
            {
                _areaColor = value;
                OnPropertyChanged("AreaColor");
            }
        }

        public string AreaTitle
        {
            get { return _areaTitle; }
            set
            {
                _areaTitle = value;
                OnPropertyChanged("AreaTitle");
            }
        }

        public InfoScreenViewModel AnruScreen
        {
            get { return _anruScreen; }
            set
            {
                _anruScreen = value;
                OnPropertyChanged("AnruScreen");
            }
        }
        public InfoScreenViewModel OinScreen
        {
            get { return _oinScreen; }
            set
            {
                _oinScreen = value;
                OnPropertyChanged("OinScreen");
            }
        }

        public InfoScreenViewModel InfoScreen
        {
            get { return _infoScreen; }
            set
            {
                _infoScreen = value;
                OnPropertyChanged("InfoScreen");
            }
        }

        public SheetScreenViewModel EconomieScreen
        {
            get { return _economieScreen; }
            set
            {
                _economieScreen = value;
                OnPropertyChanged("EconomieScreen");
            }
        }

        public SheetScreenViewModel MobiliteScreen
        {
            get { return _mobiliteScreen; }
            set
            {
                _mobiliteScreen = value;
                OnPropertyChanged("MobiliteScreen");
            }
        }

        public SheetScreenViewModel EquipementScreen
        {
            get { return _equipementScreen; }
            set
            {
                _equipementScreen = value;
                OnPropertyChanged("EquipementScreen");
            }
        }

        public SheetScreenViewModel LogementScreen
        {
            get { return _logementScreen; }
            set
            {
                _logementScreen = value;
                OnPropertyChanged("LogementScreen");
            }
        }

        public BaseViewModel CurrentScreen
        {
            get { return _currentScreen; }
            set
            {
                _currentScreen = value;
                OnPropertyChanged("CurrentScreen");
            }
        }

        public PoiViewModel InfoBtnViewModel
        {
            get { return _infoBtnViewModel; }
            set
            {
                _infoBtnViewModel = value;
                OnPropertyChanged("InfoBtnViewModel");
            }
        }

        public SolidColorBrush ColorBrush
        {
            get { return _colorBrush; }
            set
            {
                _colorBrush = value;
                OnPropertyChanged("ColorBrush");
            }
        }


        public ObservableCollection<SheetTabViewModel> SheetBtnCollection
        {
            get { return _sheetBtnCollection; }
            set
            {
                _sheetBtnCollection = value;
                OnPropertyChanged("SheetBtnCollection");
            }
        }

        public SheetTabViewModel InfoBtn
        {
            get { return _infoBtn; }
            set
            {
                _infoBtn = value;
                OnPropertyChanged("InfoBtn");
            }
        }
        public int PoiCount { get; set; }

        /// <summary>
        /// The info tab is kept outside SheetBtnCollection, so every place that subscribes,
        /// unsubscribes or resets tabs handles it separately.
        /// </summary>
        private SheetTabViewModel _infoBtn = new SheetTabViewModel
        { ButtonType = EPoiPicto.Info };

        /// <summary>
        /// The info button view model starts Pressed (sheet expanded); Reset returns it to Pressed and
        /// OnStateButtonTouch toggles it between Pressed and Default (sheet minimized).
        /// </summary>
        private PoiViewModel _infoBtnViewModel = new PoiViewModel
        {
            ButtonState = EButtonState.Pressed,
            DataModel = new ProjectModel { PoiType = EPoiPicto.Equipement },
            PoiType = EPoiPicto.Equipement
        };

        public ProjectAreaSheetViewModel()
        {
            // No initializer sets InfoScreen, so at construction this leaves CurrentScreen null;
            // Initialize assigns it again once the screens have been supplied.
            CurrentScreen = InfoScreen;
            TouchCommand = new DelegateCommand(OnStateButtonTouch);
        }

        private void OnStateButtonTouch()
        {
            InfoBtnViewModel.ButtonState = InfoBtnViewModel.ButtonState == EButtonState.Pressed ? EButtonState.Default : EButtonState.Pressed;
        }

        /// <summary>
        /// Throws if SheetBtnCollection is null, because it is enumerated without a check. After
        /// the Clear, a later Initialize finds no tabs and subscribes nothing until a new list is
        /// assigned.
        /// </summary>
        public void Release()
        {
            foreach (var sheetBtnViewModel in SheetBtnCollection)
            {
                sheetBtnViewModel.TouchEvent -= SheetBtnViewModelOnTouchEvent;
            }

            _infoBtn.TouchEvent -= SheetBtnViewModelOnTouchEvent;
            SheetBtnCollection.Clear();
        }

        /// <summary>
        /// Expects SheetBtnCollection, the seven screens and AreaColor to be set first. Each call
        /// adds another subscription per tab, and Release removes one. With an empty or null tab
        /// list, nothing is subscribed, not even the info tab.
        /// </summary>
        public void Initialize()
        {
            if (SheetBtnCollection != null && SheetBtnCollection.Count > 0)
            {
                foreach (var sheetBtnViewModel in SheetBtnCollection)
                {
                    sheetBtnViewModel.TouchEvent += SheetBtnViewModelOnTouchEvent;
                }

                _infoBtn.TouchEvent += SheetBtnViewModelOnTouchEvent;

                // The tab strip starts in the area's own colour, the same brush the info screen
                // uses in SetNewScreen.
                ColorBrush = AreaColor;
                // CornerRadius takes top-left, top-right, bottom-right and bottom-left in that
                // order, so only the last tab's top-right corner gets a radius of 5.
                SheetBtnCollection.Last().CornerRadius = new CornerRadius(0, 5, 0, 0);
            }
            // Runs even when there are no tabs, so the info tab always takes the area colour.
            InfoBtn.SetStartandEndColor(AreaColor);
            CurrentScreen = InfoScreen;
        }

        /// <summary>
        /// Touches are ignored while the shown theme screen is animating; Animating is only read
        /// here. An info screen never blocks, because the "as" cast gives null.
        /// </summary>
        private void SheetBtnViewModelOnTouchEvent(object sender, System.EventArgs eventArgs)
        {
            var screen = CurrentScreen as SheetScreenViewModel;

            if (screen != null && screen.Animating)
            {
                return;
            }

            var selectionButton = sender as SheetTabViewModel;
            // Every tab other than the sender, the info tab included, is set back to Default, so
            // exactly one tab is left Pressed.
            if (selectionButton != null) selectionButton.ButtonState = EButtonState.Pressed;

            foreach (var sheetBtnViewModel in SheetBtnCollection)
            {
                if (sender != sheetBtnViewModel)
                {
                    sheetBtnViewModel.ButtonState = EButtonState.Default;
                }
            }

            if (_infoBtn != sender)
            {
                _infoBtn.ButtonState = EButtonState.Default;
            }

            SetNewScreen(selectionButton);
        }

        /// <summary>
        /// The outgoing theme screen's POIs lose TabSelected once another screen is shown; the tab
        /// of the screen already shown changes nothing. A null or info screen is skipped by
        /// SetPoiSelection.
        /// </summary>
        private void SetNewScreen(SheetTabViewModel sheetBtnViewModel)
        {
            // Captured before the switch so the final SetPoiSelection clears the screen being
            // left. Example: Economie is shown and Logement is touched. Logement's POIs get
            // TabSelected true in ProcessPoiScreen, and then Economie's POIs get false here.
            var screen = CurrentScreen as SheetScreenViewModel;

            switch (sheetBtnViewModel.ButtonType)
            {
                case EPoiPicto.Economie:
                    if (Equals(CurrentScreen, EconomieScreen))
                    {
                        return;
                    }
                    // Each theme screen has its own fixed brush, built fresh from a hex string on
                    // every switch. The info screen uses AreaColor instead.
                    ProcessPoiScreen(EconomieScreen,
                        (SolidColorBrush)new BrushConverter().ConvertFrom("#876BC6"));
                    break;

                case EPoiPicto.Equipement:
                    if (Equals(CurrentScreen, EquipementScreen))
                    {
                        return;
                    }
                    ProcessPoiScreen(EquipementScreen,
                        (SolidColorBrush)new BrushConverter().ConvertFrom("#1CACE4"));
                    break;

                case EPoiPicto.Info:
                    if (Equals(CurrentScreen, InfoScreen))
                    {
                        return;
                    }
                    ProcessInfoScreen(InfoScreen, AreaColor);
                    break;

                case EPoiPicto.Logement:
                    if (Equals(CurrentScreen, LogementScreen))
                    {
                        return;
                    }
                    ProcessPoiScreen(LogementScreen,
                        (SolidColorBrush)new BrushConverter().ConvertFrom("#A0AE00"));
                    break;

                case EPoiPicto.Mobilité:
                    if (Equals(CurrentScreen, MobiliteScreen))
                    {
                        return;
                    }
                    ProcessPoiScreen(MobiliteScreen,
                        (SolidColorBrush)new BrushConverter().ConvertFrom("#F5B84F"));
                    break;

                case EPoiPicto.ANRU:
                    if (Equals(CurrentScreen, AnruScreen))
                    {
                        return;
                    }
                    // ANRU and OIN share one brush and go through ProcessInfoScreen, so they touch
                    // neither slideshow nor POI selection.
                    ProcessInfoScreen(AnruScreen, (SolidColorBrush)new BrushConverter().ConvertFrom("#8a9fa4"));
                    break;

                case EPoiPicto.OIN:
                    if (Equals(CurrentScreen, OinScreen))
                    {
                        return;
                    }
                    ProcessInfoScreen(OinScreen, (SolidColorBrush)new BrushConverter().ConvertFrom("#8a9fa4"));

                    break;
            }
            SetPoiSelection(screen, false);
        }

        private void ProcessInfoScreen(InfoScreenViewModel infoScreen, SolidColorBrush areaColor)
        {
            // Only recolours and swaps the screen; no slideshow is started or stopped here.
            ColorBrush = areaColor;
            CurrentScreen = infoScreen;
        }

        /// <summary>
        /// Order matters. The pause state is carried over first, so the slideshow is started or
        /// stopped from the state the target then shows.
        /// </summary>
        private void ProcessPoiScreen(SheetScreenViewModel sheetScreenViewModel, SolidColorBrush screenColor)
        {
            ColorBrush = screenColor;
            // Marks the incoming screen's POIs before CurrentScreen changes. Each POI's opacity is
            // therefore recomputed while the old screen is still current.
            SetPoiSelection(sheetScreenViewModel, true);

            var previousScreen = CurrentScreen as SheetScreenViewModel;
            // Example: Economie was paused (Pressed) and Logement is opened, so Logement becomes
            // Pressed and StopSelector runs. Coming from an info screen, the cast gives null and
            // the target keeps its own state.
            if (previousScreen != null) sheetScreenViewModel.ButtonState = previousScreen.ButtonState;

            if (sheetScreenViewModel.ButtonState == EButtonState.Default)
            {
                sheetScreenViewModel.StartSelector();
            }
            else
            {
                sheetScreenViewModel.StopSelector();
            }

            CurrentScreen = sheetScreenViewModel;
        }

        /// <summary>
        /// A null screen or a null PoiCollection is a no-op, which covers an info screen or null
        /// passed from SetNewScreen.
        /// </summary>
        private void SetPoiSelection(SheetScreenViewModel screen, bool opening)
        {
            if (screen == null || screen.PoiCollection == null)
            {
                return;
            }

            foreach (var poiViewModel in screen.PoiCollection)
            {
                poiViewModel.TabSelected = opening;
                // Called after each flag change so each POI recomputes its opacity from the new
                // TabSelected value.
                poiViewModel.CheckPoiOpacity();
            }

        }

        public void Reset()
        {
            // Only the info button view model is reset; the tabs and CurrentScreen keep their
            // state.
            InfoBtnViewModel.ButtonState = EButtonState.Pressed;
        }
    }
}

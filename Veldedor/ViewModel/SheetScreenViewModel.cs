/*
 * Runs one theme screen: the list of POIs, a list button per POI, one randomly picked image per
 * POI, and a selector that steps through the POIs as an 8-second slideshow. The list buttons,
 * ImageList and the selector are all built from PoiCollection in the same order, so an index means
 * the same POI in each. ButtonState is the pause switch: Default lets the slideshow run and
 * Pressed stops it. OnTouch flips it, and the area screen copies it between screens. Touches and
 * navigation are ignored while the public Animating flag is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using LoopPanel;
using Microsoft.Practices.Prism.Commands;
using Veldedor.Core.Model;
using Veldedor.Model;
using Veldedor.ViewModel.UiElements;
using Veldedor.ViewModel.UiElements.Button;
using Veldedor.ViewModel.UiElements.Selector;

namespace Veldedor.ViewModel
{
    public class SheetScreenViewModel : BaseViewModel
    {
        private EPoiPicto _type;
        /// <summary>
        /// Default means playing and Pressed means paused. StartSelector and StopSelector are
        /// chosen from this value.
        /// </summary>
        private EButtonState _buttonState = EButtonState.Default;

        private ObservableCollection<PoiListBtnViewModel> _poiListCollection =
            new ObservableCollection<PoiListBtnViewModel>();

        private PoiViewModel _infoBtnViewModel;
        public bool Animating;

        private SelectorViewModel _selectorViewModel = new SelectorViewModel();
        private bool _navigateButtonVisible;

        public bool NavigateButtonVisible
        {
            get { return _navigateButtonVisible; }
            set
            {
                _navigateButtonVisible = value;
                OnPropertyChanged("NavigateButtonVisible");
            }
        }

        public SelectorViewModel SelectorViewModel
        {
            get { return _selectorViewModel; }
            set
            {
                _selectorViewModel = value;
                OnPropertyChanged("SelectorViewModel");
            }
        }

        public EPoiPicto Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        public EButtonState ButtonState
        {
            get { return _buttonState; }
            set
            {
                _buttonState = value;
                OnPropertyChanged("ButtonState");
            }
        }

        public ObservableCollection<PoiListBtnViewModel> PoiListCollection
        {
            get { return _poiListCollection; }
            set
            {
                _poiListCollection = value;
                OnPropertyChanged("PoiListCollection");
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

        public List<PoiViewModel> PoiCollection { get; set; }

        public List<string> ImageList { get; set; }

        public ICommand NavigateCommand { get; set; }

        /// <summary>
        /// Requires PoiCollection to be set and non-empty, because index 0 is read without a check.
        /// Each call adds list buttons to the existing PoiListCollection.
        /// </summary>
        public void Initialize()
        {
            TouchCommand = new DelegateCommand(OnTouch);
            NavigateCommand = new DelegateCommand<object>(OnNavigate);
            foreach (var poiViewModel in PoiCollection)
            {
                var btnViewModel = new PoiListBtnViewModel
                {
                    Title = poiViewModel.Title,
                    Type = poiViewModel.PoiType
                };

                PoiListCollection.Add(btnViewModel);
                btnViewModel.TouchEvent += ListBtnOnTouch;
            }

            // Seeded from the current millisecond, so the seed is between 0 and 999.
            var rand = new Random(DateTime.Now.Millisecond);
            var list = new List<string>();

            foreach (var poiViewModel in PoiCollection)
            {
                // One entry per POI, in order, even when the POI has no images. In that case the
                // entry is null, so ImageList stays aligned with PoiCollection.
                list.Add(poiViewModel.DataModel.ImageList != null && poiViewModel.DataModel.ImageList.Count > 0
                    ? poiViewModel.DataModel.ImageList[rand.Next(0, poiViewModel.DataModel.ImageList.Count)]
                    : null);
            }

            ImageList = list;
            // The first POI starts selected in both the list and the info panel.
            PoiListCollection[0].ButtonState = EButtonState.Pressed;
            InfoBtnViewModel = PoiCollection[0];
            InitSelector();

            // Exactly two entries are doubled in order, so [a, b] becomes [a, b, a, b]. This runs
            // after InitSelector, which is attached to PoiCollection rather than ImageList.
            if (ImageList.Count == 2)
            {
                ImageList.Add(ImageList[0]);
                ImageList.Add(ImageList[1]);
            }

            // Counts null entries too. One POI gives 1 entry and hides the buttons; two POIs give
            // 4 entries after doubling and show them.
            NavigateButtonVisible = ImageList.Count > 1;
        }

        public void InitSelector()
        {
            // The TimeSpan arguments are days, hours, minutes and seconds, so the interval is 8
            // seconds.
            SelectorViewModel.Interval = new TimeSpan(0, 0, 0, 8);
            SelectorViewModel.AttachTo(PoiCollection);
            SelectorViewModel.Initialize();
            SelectorViewModel.IndexChanged += SelectorViewModelOnIndexChanged;
        }

        private void SelectorViewModelOnIndexChanged(object sender, EventArgs eventArgs)
        {
        }

        private void OnNavigate(object obj)
        {
            if (Animating)
            {
                return;
            }

            // The command parameter is expected to be "Previous" or "Next". Any other value only
            // stops the slideshow.
            var direction = obj as string;
            // Manual navigation stops the slideshow but leaves ButtonState as it is, so the screen
            // can show Default while stopped.
            SelectorViewModel.StopDiaporama();

            if (direction == "Previous")
            {
                // CurrentIndex minus or plus one is passed as it is, with no bounds check here.
                SelectorViewModel.NavigateTo(SelectorViewModel.CurrentIndex - 1);
            }

            if (direction == "Next")
            {
                SelectorViewModel.NavigateTo(SelectorViewModel.CurrentIndex + 1);
            }
        }

        /// <summary>
        /// Toggles pause. Pausing marks the list button at the selector's index, and only that one,
        /// and stops the slideshow; resuming restarts it.
        /// </summary>
        private void OnTouch()
        {
            if (ButtonState == EButtonState.Default)
            {
                ButtonState = EButtonState.Pressed;
                foreach (var poiListBtnViewModel in PoiListCollection)
                    poiListBtnViewModel.ButtonState = EButtonState.Default;
                // The selector's index is valid for PoiListCollection because both are built from
                // PoiCollection.
                PoiListCollection[SelectorViewModel.CurrentIndex].ButtonState = EButtonState.Pressed;
                StopSelector();
            }
            else
            {
                ButtonState = EButtonState.Default;
                StartSelector();
            }
        }

        private void ListBtnOnTouch(object sender, EventArgs eventArgs)
        {
            if (sender == null || Animating)
            {
                return;
            }

            foreach (var poiListBtnViewModel in PoiListCollection)
            {
                if (poiListBtnViewModel != sender)
                {
                    poiListBtnViewModel.ButtonState = EButtonState.Default;
                }
            }
            (sender as PoiListBtnViewModel).ButtonState = EButtonState.Pressed;
            // The button's position is its POI's index. Example: the third button gives 2, which
            // moves the selector to 2 and shows PoiCollection[2].
            var newIndex = PoiListCollection.IndexOf(sender as PoiListBtnViewModel);

            SelectorViewModel.NavigateTo(newIndex);
            InfoBtnViewModel = PoiCollection[newIndex];
        }

        public void StartSelector()
        {
            // Refresh is queued before the slideshow restarts, so the POIs' ButtonState setters
            // run again once the dispatcher reaches Loaded priority.
            SelectorViewModel.Refresh();
            SelectorViewModel.StartDiaporama();
        }

        public void StopSelector()
        {
            SelectorViewModel.StopDiaporama();
        }

        public void Refresh()
        {
            // Deferred to Loaded priority so the reassignment runs after pending layout work. Each
            // value stays the same; only the work done by PoiViewModel's ButtonState setter
            // repeats.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                foreach (var poiViewModel in PoiCollection)
                {
                    poiViewModel.ButtonState = poiViewModel.ButtonState;
                }
            }));
        }

        public void GoToIndex(int selectionIndex)
        {
            // The update runs in a continuation after a 400 ms delay, not at call time. An index
            // at or beyond PoiCollection's count is ignored. Only the info panel and list buttons
            // change; the selector is not moved.
            var task = Task.Delay(400).ContinueWith(a =>
            {
                if (PoiCollection.Count > selectionIndex)
                {
                    InfoBtnViewModel = PoiCollection[selectionIndex];
                    PoiListCollection[selectionIndex].ButtonState = EButtonState.Pressed;
                    foreach (var poiListBtnViewModel in PoiListCollection)
                    {
                        if (poiListBtnViewModel != PoiListCollection[selectionIndex])
                        {
                            poiListBtnViewModel.ButtonState = EButtonState.Default;
                        }
                    }
                }
            });
        }
    }
}

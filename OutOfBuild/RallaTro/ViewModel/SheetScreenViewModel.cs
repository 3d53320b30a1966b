/*
 * Backs one POI category screen: a list of POI buttons, a selector slideshow over the same POIs,
 * one random image per POI and an info panel bound to the chosen POI. PoiListCollection and
 * ImageList are built in PoiCollection order, so an index means the same POI in all three. List
 * touches and Previous/Next navigation move the selector unless Animating is set. Touching the
 * screen itself pauses or resumes the slideshow, and ButtonState records which.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RallaTro.Core.Model;
using RallaTro.Model;
using RallaTro.ViewModel.UiElements;
using System;
using System.Threading.Tasks;
using System.Windows;
using RallaTro.ViewModel.UiElements.Button;
using RallaTro.ViewModel.UiElements.Selector;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace RallaTro.ViewModel
{
	public class SheetScreenViewModel : BaseViewModel
	{
		private EPoiPicto _type;
		private ObservableCollection<PoiListBtnViewModel> _poiListCollection = new ObservableCollection<PoiListBtnViewModel>();

		private PoiViewModel _infoBtnViewModel;
		private EButtonState _buttonState = EButtonState.Default;

		private SelectorViewModel _selectorViewModel = new SelectorViewModel();

		private bool _navigateButtonVisible;
		/// <summary>
		/// Set from outside; while true, list touches and navigation are ignored here, and tab
		/// switches are ignored in ProjectAreaSheetViewModel.
		/// </summary>
		public bool Animating;

		public bool NavigateButtonVisible
		{
			get { return _navigateButtonVisible; }
			set { _navigateButtonVisible = value; OnPropertyChanged("NavigateButtonVisible"); }
		}

		public SelectorViewModel SelectorViewModel
		{
			get { return _selectorViewModel; }
			set { _selectorViewModel = value; OnPropertyChanged("SelectorViewModel"); }
		}

		public EPoiPicto Type
		{
			get { return _type; }
			set { _type = value; OnPropertyChanged("Type"); }
		}

		public EButtonState ButtonState
		{
			get { return _buttonState; }
			set { _buttonState = value; OnPropertyChanged("ButtonState"); }
		}

		public List<PoiViewModel> PoiCollection { get; set; }

		public ObservableCollection<PoiListBtnViewModel> PoiListCollection
		{
			get { return _poiListCollection; }
			set { _poiListCollection = value; OnPropertyChanged("PoiListCollection"); }
		}

		public PoiViewModel InfoBtnViewModel
		{
			get { return _infoBtnViewModel; }
			set { _infoBtnViewModel = value; OnPropertyChanged("InfoBtnViewModel"); }
		}

		public List<string> ImageList { get; set; }
		public ICommand NavigateCommand { get; set; }

		/// <summary>
		/// PoiCollection must be set and hold at least one POI, since its first item and the first
		/// list button are indexed directly; that first POI is shown and its button pressed.
		/// </summary>
		public void Initialize()
		{
			TouchCommand = new DelegateCommand(OnTouch);
			NavigateCommand = new DelegateCommand<object>(OnNavigate);
			foreach (var poiViewModel in PoiCollection)
			{
				var button = new PoiListBtnViewModel { Title = poiViewModel.Title, Type = poiViewModel.PoiType };
				PoiListCollection.Add(button);
				button.TouchEvent += ListBtnOnTouch;
			}

			// Picks one image per POI at random, or null when the POI has none; for example, a POI
			// with three images gets index 0, 1 or 2.
			var random = new System.Random(DateTime.Now.Millisecond);
			var image = new List<string>();
			foreach (var poiViewModel in PoiCollection)
			{
				image.Add(poiViewModel.DataModel.ImageList != null && poiViewModel.DataModel.ImageList.Count > 0 ? poiViewModel.DataModel.ImageList[random.Next(0, poiViewModel.DataModel.ImageList.Count)] : null);
			}

			ImageList = image;

			PoiListCollection[0].ButtonState = EButtonState.Pressed;

			InfoBtnViewModel = PoiCollection[0];
			InitSelector();

			// Two images become four by repeating them, [a, b] to [a, b, a, b]; the navigation
			// arrows appear only with more than one image.
			if (ImageList.Count == 2)
			{
				ImageList.Add(ImageList[0]);
				ImageList.Add(ImageList[1]);
			}

			NavigateButtonVisible = ImageList.Count > 1;
		}

		public void InitSelector()
		{
			// Slides advance every 8 seconds; the selector is attached to the POIs before
			// Initialize, and its event is subscribed after.
			SelectorViewModel.Interval = new System.TimeSpan(0, 0, 0, 8);
			 SelectorViewModel.AttachTo(PoiCollection);
			
			SelectorViewModel.Initialize();
		
			SelectorViewModel.IndexChanged+=SelectorViewModelOnIndexChanged;
		}

		private void SelectorViewModelOnIndexChanged(object sender, System.EventArgs eventArgs)
		{
		}

		/// <summary>
		/// Takes the command parameter "Previous" or "Next" and stops the slideshow before stepping
		/// the selector index by one; any other parameter only stops it.
		/// </summary>
		private void OnNavigate(object obj)
		{
			if (Animating) return;
			var param = obj as string;
			SelectorViewModel.StopDiaporama();
			if (param == "Previous") { SelectorViewModel.NavigateTo(SelectorViewModel.CurrentIndex - 1); }
			if (param == "Next") { SelectorViewModel.NavigateTo(SelectorViewModel.CurrentIndex + 1); }
		}

		private void OnTouch()
		{
			if (ButtonState == EButtonState.Default)
			{
				 ButtonState = EButtonState.Pressed;
				// Assumes the selector index stays within PoiListCollection, which has one item
				// per POI. Only that item is left pressed.
				foreach (var button in PoiListCollection) button.ButtonState = EButtonState.Default;
				PoiListCollection[SelectorViewModel.CurrentIndex].ButtonState =  EButtonState.Pressed;
				StopSelector();
			}
			else
			{
				ButtonState = EButtonState.Default;
				StartSelector();
			}
			
		}

		private void ListBtnOnTouch(object sender, System.EventArgs eventArgs)
		{
			// Presses the touched button, releases the rest, and uses its position to move the
			// selector and show the POI at the same index in PoiCollection.
			if (sender == null || Animating) return;
			foreach (var button in PoiListCollection)
			{
				if (button != sender) button.ButtonState = EButtonState.Default;
			}

			((PoiListBtnViewModel)sender).ButtonState = EButtonState.Pressed;
			var index = PoiListCollection.IndexOf((sender as PoiListBtnViewModel));


			SelectorViewModel.NavigateTo(index);
			InfoBtnViewModel = PoiCollection[index];

		}

		/// <summary>
		/// Refreshes the selector before restarting the slideshow, whereas StopSelector only halts
		/// it.
		/// </summary>
		public void StartSelector()
		{
			SelectorViewModel.Refresh();
			SelectorViewModel.StartDiaporama();
		}

		public void StopSelector()
		{
			SelectorViewModel.StopDiaporama();
		}

		public void Refresh()
		{
			// At Loaded dispatcher priority, after pending layout, reassigns each POI's
			// ButtonState to its own value so its setter runs again without changing the state.
			Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(delegate
			{
				foreach (var poi in PoiCollection)
				{
					poi.ButtonState = poi.ButtonState;
				}
			}));
		}

		public void GoToIndex(int selectionIndex)
		{
			// Waits 400 ms in a task continuation, then, if the index is within PoiCollection,
			// shows that POI and leaves only its list button pressed.
			Task.Delay(400).ContinueWith(task =>
			{
				if (PoiCollection.Count > selectionIndex)
				{
					InfoBtnViewModel = PoiCollection[selectionIndex];
					PoiListCollection[selectionIndex].ButtonState = EButtonState.Pressed;
					foreach (var button in PoiListCollection)
					{
						if (button != PoiListCollection[selectionIndex])
							button.ButtonState = EButtonState.Default;
					}
				}
			});
		}
	}
}

/*
 * Filter button that toggles between Default and Pressed on touch and publishes a FilterEvent
 * through the app-wide event aggregator, with Filter true when it becomes pressed and false when
 * released.
 */
using System.Windows;
using RallaTro.Core.Model;
using RallaTro.Model;
using RallaTro.Model.Event;

namespace RallaTro.ViewModel.UiElements.Button
{
	public class FilterBtnViewModel : BaseButtonViewModel
	{
		private PoiViewModel _poiViewModel = new PoiViewModel { DataModel = new ProjectModel() };
		private string _text = "LOGEMENTS";

		public PoiViewModel PoiViewModel
		{
			get { return _poiViewModel; }
			set { _poiViewModel = value; OnPropertyChanged("PoiViewModel"); }
		}

		public string Text
		{
			get { return _text; }
			set { _text = value; OnPropertyChanged("Text"); }
		}

		public CornerRadius CornerRadius { get; set; }
		/// <summary>
		/// Type is stored on the inner PoiViewModel, so replacing PoiViewModel changes the reported
		/// Type; the published Sender is that same PoiViewModel.
		/// </summary>
		public EPoiPicto Type
		{
			get { return PoiViewModel.PoiType; }
			set { PoiViewModel.PoiType = value; }
		}

		protected override void OnTouch()
		{
			if (ButtonState == EButtonState.Default)
			{
				ButtonState = EButtonState.Pressed;
                App.EventAggregator.GetEvent<FilterEvent>().Publish(new FilterEventArgs { Filter = true, Sender = _poiViewModel, Type = Type});
			}
			else
			{
				ButtonState = EButtonState.Default;
                App.EventAggregator.GetEvent<FilterEvent>().Publish(new FilterEventArgs() { Filter = false, Sender = _poiViewModel, Type = Type });
			}
		
		}
	}
}

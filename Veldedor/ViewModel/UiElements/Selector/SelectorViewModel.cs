/*
 * Manages a set of selectable items and can rotate through them as a timed slideshow. Calls follow
 * this order: AttachTo records how many items to make, Initialize creates them, StartDiaporama and
 * StopDiaporama run the slideshow, and Release ends it. Touches, the slideshow timer and
 * NavigateTo all publish the shared SelectionEvent. OnSelection then updates CurrentIndex and the
 * button states and raises IndexChanged, but only for items this selector owns, so several
 * selectors can share the event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Veldedor.Model;
using Veldedor.Model.Event;

namespace Veldedor.ViewModel.UiElements.Selector
{
    public class SelectorViewModel : BaseViewModel
    {
        /// <summary>
        /// _timer exists only when _selectorSize was above 1 at Initialize, and every use of it is
        /// guarded by that same test.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Set this before Initialize for it to take effect; left at its default, the slideshow
        /// steps every 30 seconds.
        /// </summary>
        public TimeSpan Interval;

        private int _selectorSize;

        public event EventHandler IndexChanged;


        public ObservableCollection<SelectorItemViewModel> SelectorItemCollection { get; set; }

        public int CurrentIndex { get; private set; }

        public SelectorViewModel()
        {
            SelectorItemCollection = new ObservableCollection<SelectorItemViewModel>();
            App.EventAggregator.GetEvent<SelectionEvent>().Subscribe(OnSelection);
        }


        private void TimerOnTick(object sender, EventArgs eventArgs)
        {

            // Wraps around to the first item: with 3 items, index 2 becomes 3 % 3 = 0.
            // CurrentIndex advances here before publishing, so it moves even when OnSelection
            // drops the event.
            CurrentIndex += 1;
            CurrentIndex %= SelectorItemCollection.Count;

            App.EventAggregator.GetEvent<SelectionEvent>().Publish(new SelectionEventArgs { Sender = SelectorItemCollection[CurrentIndex], Positif=true,Offset = 1});
        }

        public void Initialize()
        {
            for (int i = 0; i < _selectorSize; i++)
            {
                SelectorItemCollection.Add(new SelectorItemViewModel { ButtonState = EButtonState.Default });
                SelectorItemCollection[i].TouchEvent += OnItemSelected;
            }

            if (SelectorItemCollection != null && SelectorItemCollection.Count > 0)
            {
                // This one-shot timer selects the first item after one second and then stops
                // itself. OnSelection ignores events while IndexChanged has no handler, so
                // handlers attached within that second still get this selection. After a Release
                // in that second there is no item to select.
                DispatcherTimer tempTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 1) };
                tempTimer.Tick += (a, b) =>
                {
                    if (SelectorItemCollection.Count > 0)
                        App.EventAggregator.GetEvent<SelectionEvent>()
                            .Publish(new SelectionEventArgs { Sender = SelectorItemCollection[0], Positif = true });
                    tempTimer.Stop();
                };
                tempTimer.Start();
            }

            if (_selectorSize > 1)
            {
                _timer = Interval != default(TimeSpan)
                   ? new DispatcherTimer {Interval = Interval}
                   : new DispatcherTimer {Interval = new TimeSpan(0, 0, 0, 30)};

                _timer.Tick += TimerOnTick;
            }
        }

        private void OnItemSelected(object sender, EventArgs e)
        {
            // Touch selections carry no direction or offset, so Positif and Offset keep their
            // default values.
            App.EventAggregator.GetEvent<SelectionEvent>().Publish(new SelectionEventArgs { Sender = sender as SelectorItemViewModel });
        }


        private void OnSelection(SelectionEventArgs obj)
        {
            if (IndexChanged == null) return;

            // SelectionEvent is shared, so events for items of other selectors stop here.
            if (!SelectorItemCollection.Contains(obj.Sender)) return;

            obj.SelectionIndex = SelectorItemCollection.IndexOf(obj.Sender);
            CurrentIndex = obj.SelectionIndex;

            foreach (var item in SelectorItemCollection)
                item.ButtonState = item == obj.Sender ? EButtonState.Pressed : EButtonState.Default;

            IndexChanged(this, obj);
        }

        public void AttachTo<T>(ICollection<T> list)
        {
            _selectorSize = list.Count;
        }


        public void Release()
        {
            foreach (var item in SelectorItemCollection)
            {
                item.TouchEvent -= OnItemSelected;
            }
            if (_selectorSize > 1)
                _timer.Stop();
            // No item is left, so StartDiaporama must not start the timer again.
            _selectorSize = 0;

            SelectorItemCollection.Clear();
            App.EventAggregator.GetEvent<SelectionEvent>().Unsubscribe(OnSelection);
        }


        public void StartDiaporama()
        {
            if (_selectorSize > 1)
                _timer.Start();

            // Presses the current item directly, without publishing an event; the check skips this
            // when the collection is empty.
            if(SelectorItemCollection.Count>CurrentIndex)
                SelectorItemCollection[CurrentIndex].ButtonState = EButtonState.Pressed;
        }

        public void StopDiaporama()
        {
            if (_selectorSize > 1)
                _timer.Stop();
        }


        public void NavigateTo(int index)
        {
            // Direction and offset come from the raw index before wrapping. From CurrentIndex 2
            // with 3 items, NavigateTo(5) gives Positif true and Offset 3, and lands on 5 % 3 = 2.
            // Any negative index goes to the last item. The collection must not be empty.
            var positif = index > CurrentIndex;
            int offset = Math.Abs(index - CurrentIndex);

            if (index < 0)
                CurrentIndex = SelectorItemCollection.Count - 1;
            else
            {
                CurrentIndex = index;
                CurrentIndex %= SelectorItemCollection.Count;
            }

            App.EventAggregator.GetEvent<SelectionEvent>()
              .Publish(new SelectionEventArgs { Sender = SelectorItemCollection[CurrentIndex] , Positif = positif,Offset = offset});
        }

        public void Refresh()
        {
            foreach (var item in SelectorItemCollection)
            {
                // Reassigning the same value still raises PropertyChanged, because the ButtonState
                // setter never compares values, so bound views redraw every item.
                item.ButtonState = item.ButtonState;
            }
        }
    }
}

/*
 * Tracks which of a fixed number of slots is selected and, as a slideshow, advances the selection
 * on a timer. Changes travel through the app-wide SelectionEvent: item touches, timer ticks and
 * NavigateTo all publish it. OnSelection, which every instance receives, acts only on events whose
 * sender is one of its own items, updating CurrentIndex and button states and raising
 * IndexChanged. The expected order is AttachTo to set the slot count, Initialize to build items
 * and timers, StartDiaporama and StopDiaporama while shown, and Release to tear down.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using RallaTro.Model.Event;

namespace RallaTro.ViewModel.UiElements.Selector
{
    public class SelectorViewModel : BaseViewModel
    {
        public event EventHandler IndexChanged;

        #region Public Properties
        public ObservableCollection<SelectorItemViewModel> SelectorItemCollection { get; set; }
        /// <summary>
        /// Read once by Initialize; a zero value selects the 30-second default.
        /// </summary>
        public TimeSpan Interval;
        public int CurrentIndex { get; private set; }
        #endregion

        /// <summary>
        /// Slot count from AttachTo; Initialize builds this many items, and only sizes above 1 get
        /// a slideshow timer, so each use of _timer is guarded by the same test.
        /// </summary>
        private int _selectorSize;
        private DispatcherTimer _timer;
        #region Constructor
        public SelectorViewModel()
        {
            SelectorItemCollection =new ObservableCollection<SelectorItemViewModel>();
            App.EventAggregator.GetEvent<SelectionEvent>().Subscribe(OnSelection);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Advances with wraparound, e.g. with 3 items index 2 becomes (2 + 1) % 3 = 0, and
        /// publishes the new item as a forward move of one.
        /// </summary>
        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            CurrentIndex += 1;
            CurrentIndex %= SelectorItemCollection.Count;
            App.EventAggregator.GetEvent<SelectionEvent>().Publish(new SelectionEventArgs
            {
                Sender = SelectorItemCollection[CurrentIndex],
                Positif = true,
                Offset = 1
            });
        }
        #endregion

        #region Public Methods

        public void Initialize()
        {
            for (var i = 0; i < _selectorSize; i++)
            {
                SelectorItemCollection.Add(new SelectorItemViewModel { ButtonState = Model.EButtonState.Default });
                SelectorItemCollection[i].TouchEvent += OnItemSelected;
            }

            if (SelectorItemCollection != null && SelectorItemCollection.Count > 0)
            {
                // The first item is selected after a one-second delay and only once, since the
                // timer stops itself in its own tick; after a Release in that second there is no
                // item to select.
                var tempTimer = new DispatcherTimer { Interval = new TimeSpan(0,0,0,1)};
                tempTimer.Tick+=(sender, e) =>
                {
                    if (SelectorItemCollection.Count > 0)
                        App.EventAggregator.GetEvent<SelectionEvent>().Publish(new SelectionEventArgs
                        {
                            Sender = SelectorItemCollection[0],
                            Positif = true
                        });
                    tempTimer.Stop();
                };
                tempTimer.Start();
            }

            if (_selectorSize>1)
            {
                // The timer is created stopped; StartDiaporama starts it.
                _timer = Interval!=default(TimeSpan) ? new DispatcherTimer { Interval =Interval}:new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 30) };
                _timer.Tick += TimerOnTick;
            }
        }

        /// <summary>
        /// A touched item publishes itself without direction or offset, so Positif and Offset keep
        /// their defaults.
        /// </summary>
        private void OnItemSelected(object sender, EventArgs e)
        {
            App.EventAggregator.GetEvent<SelectionEvent>().Publish(new SelectionEventArgs
            {
                Sender = sender as SelectorItemViewModel
            });
        }
        private void OnSelection(SelectionEventArgs obj)
        {
            // With no IndexChanged listener the event is dropped entirely, so CurrentIndex and
            // button states are not updated either.
            if (IndexChanged==null)
            {
                return;
            }
            // All selectors share the aggregator; this skips events whose sender belongs to
            // another instance.
            if (!SelectorItemCollection.Contains(obj.Sender))
            {
                return;
            }

            // The index is written back into the shared event args, so IndexChanged listeners read
            // it from the same object.
            obj.SelectionIndex = SelectorItemCollection.IndexOf(obj.Sender);
            CurrentIndex = obj.SelectionIndex;
            // Exactly the selected item becomes Pressed; every other item returns to Default.
            foreach (var item in SelectorItemCollection)
                item.ButtonState = item==obj.Sender?Model.EButtonState.Pressed:Model.EButtonState.Default;
            IndexChanged(this, obj);
        }

        /// <summary>
        /// Only the count is kept, so later changes to the list do not resize the selector.
        /// </summary>
        public void AttachTo<T>(ICollection<T> list)
        {
            _selectorSize = list.Count;
        }

        public void Release()
        {
            foreach (var item in SelectorItemCollection)
            {
                item.TouchEvent-=OnItemSelected;
            }
            if (_selectorSize > 1)
            {
                _timer.Stop();
            }
            // No slot is left, so StartDiaporama must not start the timer again.
            _selectorSize = 0;
            SelectorItemCollection.Clear();
            App.EventAggregator.GetEvent<SelectionEvent>().Unsubscribe(OnSelection);
        }

        public void StartDiaporama()
        {
            if (_selectorSize > 1)
            {
                _timer.Start(); 
            }


            // Marks the current item Pressed only when the index is within the collection; after
            // Release the collection is empty and this is skipped.
            if (SelectorItemCollection.Count > CurrentIndex)
            {
                SelectorItemCollection[CurrentIndex].ButtonState = Model.EButtonState.Pressed;
            }
        }

        public void StopDiaporama()
        {
            if (_selectorSize > 1)
            {
                _timer.Stop(); 
            }
        }

        public void NavigateTo(int index)
        {
            // Direction and distance are taken from the requested index before wrapping: from 0 to
            // -1 gives backward, offset 1 and the last item; with 4 items, from 3 to 4 gives
            // forward, offset 1 and index 0. The collection must hold at least one item, since the
            // modulo and the indexing both need one.
            var isForward = index > CurrentIndex;
            var offset = Math.Abs(index - CurrentIndex);
            if (index < 0)
            {
                CurrentIndex = SelectorItemCollection.Count - 1;
            }
            else
            {
                CurrentIndex = index;
                CurrentIndex %= SelectorItemCollection.Count;
            }
            App.EventAggregator.GetEvent<SelectionEvent>().Publish(new SelectionEventArgs
            {
                Sender = SelectorItemCollection[CurrentIndex],
                Positif = isForward,
                Offset = offset
            });

        }
        #endregion


        /// <summary>
        /// Reassigns each item's ButtonState to its own value, so whatever the setter does runs
        /// again without changing the state.
        /// </summary>
        public void Refresh()
        {
            foreach (var item in SelectorItemCollection)
            {
                item.ButtonState = item.ButtonState;
            }
        }
    }
}

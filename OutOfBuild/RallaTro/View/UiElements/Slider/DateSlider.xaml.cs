/*
 * Moves a thumb along a circular arc beside a column of date buttons, either animating it to a
 * chosen button or letting a touch drag it. OnLoaded creates the transform and the timer and
 * subscribes to the view model, so nothing works before the control has loaded. Unload runs
 * Dispose, which undoes that setup. A DateChanged event sets a target that the DispatcherTimer
 * steps toward. A drag sets TranslateY directly and snaps near buttons, and releasing the drag
 * runs the nearest button's TouchCommand.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using RallaTro.ViewModel.UiElements.Slider;

// ReSharper disable once CheckNamespace
namespace RallaTro.View.UiElements.Slider
{
    /// <summary>
    ///     Logique d'interaction pour DateSlider.xaml
    /// </summary>
    public partial class DateSlider : IDisposable
    {
        /// <summary>
        /// Animation length in milliseconds; each tick moves the thumb by offset × RefreshRate /
        /// Duration, that is 15/200 of the offset.
        /// </summary>
        private const int Duration = 200;
        private const int RefreshRate = 15;

        /// <summary>
        /// The thumb's only transform, created in OnLoaded, so TranslateY cannot be read or set
        /// before the control has loaded.
        /// </summary>
        private TranslateTransform _mTranslation;
        private int _count;
        // ReSharper disable once TooManyDeclarations
        private DispatcherTimer _timer;
        private double _offset;
        private double _wantedValue;
        private double _startY;

        public double TranslateY
        {
            get { return _mTranslation.Y; }
            set
            {
                _mTranslation.Y = value;
                // Keeps the thumb on a circle of radius 219 centred at X = −149, Y = 160: Y = 160
                // gives X = 219 − 149 = 70, and the starting Y = 25 gives √(47961 − 18225) − 149 ≈
                // 23.4.
                _mTranslation.X = Math.Sqrt(Math.Pow(219, 2) - Math.Pow(value - 160, 2));
                _mTranslation.X += -149;
            }
        }

        public DateSliderViewModel ViewModel
        {
            get { return DataContext as DateSliderViewModel; }
            set { DataContext = value; }
        }

        public DateSlider()
        {
            Dispatcher.Invoke(InitializeComponent);
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Initialisation des transformations

            var renderGroup = new TransformGroup();
            _mTranslation = new TranslateTransform(0, 0);
            renderGroup.Children.Add(_mTranslation);

            TranslateY = 25;

            Thumb.RenderTransform = renderGroup;
            Thumb.RenderTransformOrigin = new Point(0.5, 0.5);

            _timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, RefreshRate) };
            _timer.Tick += TimerOnTick;

            // Taken off so a later load does not build the setup again; from now on, Unloaded
            // leads to Dispose.
            Loaded -= OnLoaded;
            Unloaded += OnUnloaded;

            ViewModel.DateChanged += ViewModelOnDateChanged;

            // Deferred at Loaded priority; it then puts the thumb 12 above the first button with
            // the same arc formula as the TranslateY setter, and it needs BtnCollection to hold at
            // least one item.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                var firstButton = ViewModel.BtnCollection[0];
                _mTranslation.Y = firstButton.Y - 12;

                _mTranslation.X = Math.Sqrt(Math.Pow(219, 2) - Math.Pow(_mTranslation.Y - 160, 2));
                _mTranslation.X += -149;
            }));
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        // ReSharper disable once TooManyDeclarations
        private void ViewModelOnDateChanged(object sender, EventArgs eventArgs)
        {
            var button = sender as SliderBtnViewModel;
            // The sender must be the chosen button's view model, and the thumb aims 12 above its
            // Y. Example: button Y 112 with the thumb at 25 gives target 100, offset 75 and steps
            // of 5.625.
            _wantedValue = button.Y - 12;

            _offset = _wantedValue - TranslateY;
            _count = 0;

            // Stop and then Start resets the interval, so a new date during an animation starts
            // over from the current position.
            _timer.Stop();
            _timer.Start();
        }

        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            _count += RefreshRate;

            TranslateY += ((_offset * RefreshRate) / Duration);

            // Stops on the 14th tick, when the count first reaches 210, and puts the thumb on its
            // target, which 14 × 15/200 = 1.05 of the offset would pass.
            if (_count >= Duration)
            {
                TranslateY = _wantedValue;
                _timer.Stop();
            }
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // The wanted position is _startY plus the drag; outside the open range 4 to 248 the
            // thumb stays put, but the event is still handled.
            if (_startY + e.CumulativeManipulation.Translation.Y > 4)
            {
                if (_startY + e.CumulativeManipulation.Translation.Y < 248)
                {
                    // ReSharper disable once LoopCanBeConvertedToQuery
                    foreach (var s in ViewModel.BtnCollection)
                    {
                        // A thumb within 5 of a button (measured with +16) stays at that button's
                        // Y − 12 until the wanted position is more than 5 away. Example: with
                        // button Y 100 and the thumb at 88, a wanted 86 gives 2 and keeps 88, and
                        // a wanted 90 gives 6 and moves to 90.
                        if (Math.Abs(_mTranslation.Y + 16 - s.Y) < 5)
                        {
                            if (Math.Abs(_startY + 16 + e.CumulativeManipulation.Translation.Y - s.Y) > 5)
                            {
                                TranslateY = _startY + e.CumulativeManipulation.Translation.Y;
                            }
                            else
                            {
                                TranslateY = s.Y - 12;
                            }
                            e.Handled = true;
                            return;
                        }
                    }

                    TranslateY = _startY + e.CumulativeManipulation.Translation.Y;
                }
            }

            e.Handled = true;
        }

        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Min needs a non-empty BtnCollection; the loop then takes the first button whose
            // distance is within 1 of that minimum, so ties go to the earlier button.
            var minDistance = ViewModel.BtnCollection.Min(button => Math.Abs(_mTranslation.Y - button.Y));
            SliderBtnViewModel nearest = null;

            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var slider in ViewModel.BtnCollection)
            {
                if (Math.Abs(Math.Abs(_mTranslation.Y - slider.Y) - minDistance) < 1)
                {
                    nearest = slider;
                    break;
                }
            }
            // Selected date is the nearest one.
            nearest.TouchCommand.Execute(null);

            e.Handled = true;
        }

        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // The cumulative translation of each delta is counted from this position.
            _startY = TranslateY;
            e.Handled = true;
        }

        public void Dispose()
        {
            // Undoes the OnLoaded wiring and the thumb's manipulation handlers, then drops the
            // transforms, items and DataContext; the ViewModel setter also writes DataContext.
            Unloaded -= OnUnloaded;

            if (Thumb != null)
            {
                if (Thumb.RenderTransform != null)
                    ((TransformGroup) Thumb.RenderTransform).Children.Clear();
                Thumb.ManipulationDelta -= OnManipulationDelta;
                Thumb.ManipulationCompleted -= OnManipulationCompleted;
                Thumb.ManipulationStarting -= OnManipulationStarting;
                Thumb.RenderTransform = null;
            }
            Thumb = null;

            _timer.Stop();
            _timer.Tick -= TimerOnTick;

            if (ViewModel != null)
            {
                ViewModel.DateChanged -= ViewModelOnDateChanged;
                _mTranslation = null;
            }

            if (ItemsControl != null)
            {
                ItemsControl.RenderTransform = null;
                ItemsControl.ItemsSource = null;
                if (ItemsControl.Items.Count > 0)
                {
                    ItemsControl.Items.Clear();
                }
            }
            ItemsControl = null;
            ViewModel = null;
            DataContext = null;
        }
    }
}

/*
 * Animates and drags a date slider thumb along a circular arc, with the view model's buttons as
 * stops. TranslateY sets the thumb's Y and derives X from the arc, and all later position changes
 * go through it; only the first placement on a button sets Y and X directly. OnLoaded builds the
 * transform and timer, subscribes to the view model's DateChanged and then places the thumb on the
 * first button. DateChanged starts a timed move to the sender button, while touch dragging follows
 * the finger with snapping and, on release, executes the nearest button's TouchCommand. Unloaded
 * calls Dispose, which unhooks handlers and drops the transform, items and DataContext.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Input;

using Veldedor.ViewModel.UiElements.Slider;

namespace Veldedor.View.UiElements.Slider
{
    /// <summary>
    /// Logique d'interaction pour DateSlider.xaml
    /// </summary>
    public partial class DateSlider : UserControl, IDisposable
    {
        /// <summary>
        /// Created in OnLoaded, so TranslateY cannot be used before Loaded; Dispose sets it to
        /// null.
        /// </summary>
        private TranslateTransform _mTranslation;
        private const int Duration = 200;
        private const int RefreshRate = 15;
        /// <summary>
        /// Milliseconds elapsed in the running animation, advanced by RefreshRate on each tick.
        /// </summary>
        private int _count;
        private DispatcherTimer _timer;
        private double _offset;
        /// <summary>
        /// Target Y of the running animation: the sender button's Y minus 12.
        /// </summary>
        private double _wantedValue;
        private double _startY;

        /// <summary>
        /// X lies on a circle of radius 219 centred at Y = 160, shifted by −149: Y = 160 gives X =
        /// 70, and Y = 25 gives √(219² − 135²) − 149 ≈ 23.4. The drag bounds 4..248 keep |Y − 160|
        /// below 219.
        /// </summary>
        public double TranslateY
        {
            get { return _mTranslation.Y; }
            set
            {
                _mTranslation.Y = value;
                _mTranslation.X = Math.Sqrt(Math.Pow(219, 2) - Math.Pow(value - 160, 2));
                _mTranslation.X += -149;
            }
        }

        public DateSliderViewModel ViewModel
        {
            get { return this.DataContext as DateSliderViewModel; }
            set { this.DataContext = value; }
        }

        public DateSlider()
        {
            // Invoke from the control's own thread runs InitializeComponent at once, so Thumb and
            // ItemsControl exist when the constructor returns.
            Dispatcher.Invoke(new Action(InitializeComponent));

            Loaded += OnLoaded;
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// A closing zone empties this view's ContentControl before Unloaded, so the date is
        /// unhooked here, from the view model that leaves.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as DateSliderViewModel;
            if (oldViewModel != null) oldViewModel.DateChanged -= ViewModelOnDateChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            TransformGroup transformGroup = new TransformGroup();

            _mTranslation = new TranslateTransform(0, 0);
            transformGroup.Children.Add(_mTranslation);
            // Provisional position; the deferred step below moves the thumb onto the first button.
            TranslateY = 25;

            this.Thumb.RenderTransform = transformGroup;
            this.Thumb.RenderTransformOrigin = new Point(0.5, 0.5);

            _timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, RefreshRate) };
            _timer.Tick += TimerOnTick;

            // Setup runs once: later Loaded events do nothing, and Unloaded is hooked only after
            // setup is done.
            Loaded -= OnLoaded;
            Unloaded += OnUnloaded;

            ViewModel.DateChanged += ViewModelOnDateChanged;

            // Queued at Loaded priority, so it runs after this handler; it repeats TranslateY's
            // arc formula with the same 12 px offset used for every button stop.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                SliderBtnViewModel sliderBtnViewModel = ViewModel.BtnCollection[0];
                _mTranslation.Y = sliderBtnViewModel.Y - 12;
                _mTranslation.X = Math.Sqrt(Math.Pow(219, 2) - Math.Pow(_mTranslation.Y - 160, 2));
                _mTranslation.X += -149;
            })
            );

        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        private void ViewModelOnDateChanged(object sender, EventArgs eventArgs)
        {
            // The sender is the newly chosen button; the thumb's Y sits 12 px above that button's
            // Y.
            _wantedValue = (sender as SliderBtnViewModel).Y - 12;

            // The total distance is captured once and covered in equal steps, the last one cut at
            // the target. Restarting the timer drops any animation already running.
            _offset = _wantedValue - TranslateY;

            _count = 0;
            _timer.Stop();
            _timer.Start();
        }

        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            _count += RefreshRate;
            // Each tick moves offset × 15/200. The 14th tick (210 ms ≥ 200) would leave the thumb
            // past the target (105% of the offset), so it puts the thumb on the target.
            TranslateY += _offset * (RefreshRate) / Duration;

            if (_count >= Duration)
            {
                TranslateY = _wantedValue;
                _timer.Stop();
            }
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Moves are ignored when the dragged position (start + cumulative) would fall outside
            // 4..248.
            if (4 < _startY + e.CumulativeManipulation.Translation.Y) // bord supérieur
            {
                if ((_startY + e.CumulativeManipulation.Translation.Y) < 248) //bord inférieur
                {
                    //Magnétisation sur les boutons
                    foreach (SliderBtnViewModel sliderBtnViewModel in ViewModel.BtnCollection)
                    {
                        // The thumb counts as on a button when its Y + 16 is within 5 of the
                        // button's Y; a thumb snapped to Y − 12 has a gap of 4, so it stays
                        // caught.
                        if (Math.Abs(_mTranslation.Y + 16 - sliderBtnViewModel.Y) < 5)
                        {
                            // Si la manipulation est hors magnétisme
                            if (Math.Abs((_startY + 16 + e.CumulativeManipulation.Translation.Y) - sliderBtnViewModel.Y) > 5)
                            {
                                // The dragged position would be more than 5 px from the button, so
                                // the thumb leaves it and follows the finger.
                                TranslateY = _startY + e.CumulativeManipulation.Translation.Y;
                            }

                            // Sinon on magnétise
                            else
                            {
                                // Still within the catch zone, so the thumb stays on the button's
                                // stop.
                                TranslateY = sliderBtnViewModel.Y - 12;
                            }

                            e.Handled = true;
                            return;
                        }
                    }

                    // No button holds the thumb, so it follows the finger.
                    TranslateY = _startY + e.CumulativeManipulation.Translation.Y;
                }
            }

            // Moves outside the bounds are still marked handled, and the thumb keeps its last
            // place.
            e.Handled = true;
        }

        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            //Mise en magnétisme du thumb en fin de translation
            SliderBtnViewModel viewModel = null;

            // The distance here runs from the thumb's Y to each button's Y, without the 12 px
            // offset.
            double distance = ViewModel.BtnCollection.Min(button => Math.Abs(_mTranslation.Y - button.Y));

            foreach (SliderBtnViewModel sliderBtnViewModel in ViewModel.BtnCollection)
            {
                // Takes the first button within 1 px of that minimum, so near-ties go to the
                // earlier button in BtnCollection.
                if (Math.Abs(Math.Abs(_mTranslation.Y - sliderBtnViewModel.Y) - distance) < 1)
                {
                    viewModel = sliderBtnViewModel;
                    break;
                }
            }

            // This handler does not move the thumb; it moves again only through DateChanged.
            viewModel.TouchCommand.Execute(null);

            e.Handled = true;
        }

        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // The cumulative translation of each delta is counted from this position.
            _startY = TranslateY;
            e.Handled = true;
        }

        #region IDisposable Members

        /// <summary>
        /// Called by OnUnloaded. After the first call Thumb and ItemsControl are null, so their
        /// cleanup is skipped on any later call.
        /// </summary>
        public void Dispose()
        {
            Unloaded -= OnUnloaded;

            if (Thumb != null)
            {
                if (Thumb.RenderTransform as TransformGroup != null)
                {
                    (Thumb.RenderTransform as TransformGroup).Children.Clear();
                }

                Thumb.ManipulationDelta -= OnManipulationDelta;
                Thumb.ManipulationCompleted -= OnManipulationCompleted;
                Thumb.ManipulationStarting -= OnManipulationStarting;

                Thumb.RenderTransform = null;
            }

            Thumb = null;

            _timer.Stop();
            _timer.Tick -= TimerOnTick;

            if(ViewModel != null)
            {
                ViewModel.DateChanged -= ViewModelOnDateChanged;

                _mTranslation = null;
            }

            if (ItemsControl != null)
            {
                ItemsControl.RenderTransform = null;
                // ItemsSource is cleared first because an ItemsControl allows Items.Clear only
                // when no ItemsSource is in use.
                ItemsControl.ItemsSource = null;

                if (ItemsControl.Items.Count > 0)
                {
                    ItemsControl.Items.Clear();
                }
            }

            ItemsControl = null;
            // Setting ViewModel writes DataContext, which raises DataContextChanged and removes
            // the DateChanged handler from the old view model again; removing a handler that is
            // absent does nothing.
            ViewModel = null;

            DataContext = null;
        }
        
        #endregion
    }
}

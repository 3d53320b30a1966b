/*
 * Moves a thumb horizontally over a row of buttons, either animating it toward a button chosen in
 * the view model or letting a touch drag it. The constructor builds the transform and the timer
 * once. Each load re-subscribes to DateChanged and places the thumb at the first button.
 * DateChanged sets a target that the DispatcherTimer approaches in equal steps. A drag sets
 * TranslateX directly with snapping, and releasing the drag hands the nearest button to the view
 * model's OnTouch.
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
    ///     Logique d'interaction pour NetworkSlider.xaml
    /// </summary>
    public partial class NetworkSlider
    {
        private const int Duration = 200;
        private const int RefreshRate = 15;

        /// <summary>
        /// Created in the constructor and read-only, so TranslateX works as soon as the control
        /// exists.
        /// </summary>
        private readonly TranslateTransform _mTranslation;
        private int _count;
        private readonly DispatcherTimer _timer;
        private double _offset;
        private double _wantedValue;
        private double _startX;

        public double TranslateX
        {
            get { return _mTranslation.X; }
            set { _mTranslation.X = value; }
        }

        public DateSliderViewModel ViewModel
        {
            get { return DataContext as DateSliderViewModel; }
            set { DataContext = value; }
        }

        public NetworkSlider()
        {
            InitializeComponent();

            var renderGroup = new TransformGroup();
            _mTranslation = new TranslateTransform(0, 0);
            renderGroup.Children.Add(_mTranslation);

            TranslateX = 25;

            Thumb.RenderTransform = renderGroup;
            Thumb.RenderTransformOrigin = new Point(0.5, 0.5);

            Loaded += OnLoaded;

            // Created stopped; ViewModelOnDateChanged restarts it, which cancels any animation
            // already running.
            _timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, RefreshRate) };
            _timer.Tick += TimerOnTick;
        }

        private void TimerOnTick(object sender, EventArgs e)
        {
            _count += RefreshRate;

            TranslateX += ((_offset * RefreshRate) / Duration);

            // Stops after 13 ticks (count 195 ≥ 185), or earlier once within 0.1 of the target, and
            // puts the thumb on the target, which 13 × 15/200 = 0.975 of the offset falls short of.
            if (_count >= Duration - RefreshRate || Math.Abs(TranslateX - _wantedValue) < 0.1)
            {
                TranslateX = _wantedValue;
                _timer.Stop();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again: the handler is taken off first so it is hooked once.
            ViewModel.DateChanged -= ViewModelOnDateChanged;
            ViewModel.DateChanged += ViewModelOnDateChanged;

            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                var firstButton = ViewModel.BtnCollection[0];

                // Uses the same −2 offset as the drag snap and the animation target; BtnCollection
                // must hold at least one item here.
                TranslateX = firstButton.X - 2;
            }));
        }

        private void ViewModelOnDateChanged(object sender, EventArgs e)
        {
            var button = sender as SliderBtnViewModel;
            // Example: button X 50 with the thumb at 25 gives target 48, offset 23 and steps of
            // 1.725 per tick.
            _wantedValue = button.X - 2;
            _offset = _wantedValue - TranslateX;
            _count = 0;

            _timer.Stop();
            _timer.Start();
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // The wanted position is _startX plus the drag; outside the open range 15 to 178 the
            // thumb stays put, but the event is still handled.
            if (_startX + e.CumulativeManipulation.Translation.X > 15)
            {
                if (_startX + e.CumulativeManipulation.Translation.X < 178)
                {
                    // ReSharper disable once LoopCanBeConvertedToQuery
                    foreach (var s in ViewModel.BtnCollection)
                    {
                        // A thumb within 6 of a button stays at that button's X − 2 until the
                        // wanted position is more than 6 away. Example: with button X 50 and the
                        // thumb at 48, a wanted 55 keeps 48, and a wanted 57 moves to 57.
                        if (Math.Abs(TranslateX - s.X) < 6)
                        {
                            if (Math.Abs(_startX + e.CumulativeManipulation.Translation.X - s.X) > 6)
                            {
                                TranslateX = _startX + e.CumulativeManipulation.Translation.X;
                            }
                            else
                            {
                                TranslateX = s.X - 2;
                            }
                            e.Handled = true;
                            return;
                        }
                    }

                    TranslateX = _startX + e.CumulativeManipulation.Translation.X;
                }
            }

            e.Handled = true;
        }

        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // The nearest 
            var nearest = ViewModel.BtnCollection.First(n => Math.Abs(Math.Abs(TranslateX - n.X) - ViewModel.BtnCollection.Min(button => Math.Abs(TranslateX - button.X))) < 1);
            // The chosen button is the first one within 1 of the smallest distance; the inner Min
            // is evaluated again for each candidate and throws if BtnCollection is empty. That
            // button is passed to OnTouch as the sender.
            ViewModel.OnTouch(nearest, new EventArgs());

            e.Handled = true;
        }

        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // The cumulative translation of each delta is counted from this position.
            _startX = TranslateX;
            e.Handled = true;
        }
    }
}

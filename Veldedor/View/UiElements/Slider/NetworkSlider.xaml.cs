/*
 * Moves a horizontal slider thumb between the view model's buttons, with a timed animation when
 * the view model raises DateChanged and with touch dragging that snaps to buttons. The constructor
 * builds the translation and the timer, so TranslateX works before Loaded. OnLoaded subscribes to
 * DateChanged and places the thumb on the first button. A drag is measured from the position saved
 * at ManipulationStarting, and on release the nearest button is passed to the view model's
 * OnTouch.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;

using Veldedor.ViewModel.UiElements.Slider;

namespace Veldedor.View.UiElements.Slider
{
    /// <summary>
    /// Logique d'interaction pour NetworkSlider.xaml
    /// </summary>
    public partial class NetworkSlider : UserControl
    {
        /// <summary>
        /// Created in the constructor and never replaced; its X is the thumb's horizontal offset.
        /// </summary>
        private readonly TranslateTransform _mTranslation;
        private const int Duration = 200;
        private const int RefreshRate = 15;
        /// <summary>
        /// Milliseconds elapsed in the running animation.
        /// </summary>
        private int _count;
        private readonly DispatcherTimer _timer;
        private double _offset;
        /// <summary>
        /// Target X: the chosen button's X minus 2.
        /// </summary>
        private double _wantedValue;
        private double _startX;

        public double TranslateX
        {
            get { return _mTranslation.X; }
            set { _mTranslation.X = value; }
        }

        public DateSliderViewModel ViewModel
        {
            get { return this.DataContext as DateSliderViewModel; }
            set { this.DataContext = value; }
        }

        public NetworkSlider()
        {
            InitializeComponent();

            var transformGroup = new TransformGroup();

            _mTranslation = new TranslateTransform(0, 0);
            transformGroup.Children.Add(_mTranslation);
            // Provisional position until OnLoaded's deferred step moves the thumb onto the first
            // button.
            TranslateX = 25;

            this.Thumb.RenderTransform = transformGroup;
            this.Thumb.RenderTransformOrigin = new Point(0.5, 0.5);

            this.Loaded += OnLoaded;

            _timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, RefreshRate) };
            _timer.Tick += TimerOnTick;
        }

        private void TimerOnTick(object sender, EventArgs e)
        {
            _count += RefreshRate;
            // Each tick adds 15/200 of the offset, so a move from 25 to 125 steps 7.5 px per tick.
            TranslateX += _offset * (RefreshRate) / Duration;

            // Stops after 13 ticks (195 ≥ 185) or once within 0.1 px of the target, then puts the
            // thumb on the target, which 13 steps of 7.5% fall short of.
            if (_count < Duration - RefreshRate && Math.Abs(TranslateX - _wantedValue) >= 0.1) return;

            TranslateX = _wantedValue;
            _timer.Stop();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // In the designer the handler returns before it touches ViewModel.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // Loaded can fire again: the handler is taken off first so it is hooked once.
            ViewModel.DateChanged -= ViewModelOnDateChanged;
            ViewModel.DateChanged += ViewModelOnDateChanged;

            // Queued at Loaded priority; the first stop is set directly, without animation.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                SliderBtnViewModel sliderBtnViewModel = ViewModel.BtnCollection[0];
                TranslateX = sliderBtnViewModel.X - 2;
            }));
        }

        private void ViewModelOnDateChanged(object sender, EventArgs e)
        {
            var newButton = sender as SliderBtnViewModel;

            _wantedValue = newButton.X - 2;

            // Captured once per move. A new DateChanged restarts from the current X and drops any
            // running animation.
            _offset = _wantedValue - TranslateX;

            _count = 0;
            _timer.Stop();
            _timer.Start();
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Drag positions outside 15..178 are ignored, and the thumb keeps its last place.
            if (15 < _startX + e.CumulativeManipulation.Translation.X) // bord gauche
            {
                if (_startX + e.CumulativeManipulation.Translation.X < 178) //bord droit
                {
                    //Magnétisation sur les boutons
                    foreach (SliderBtnViewModel sliderBtnViewModel in ViewModel.BtnCollection)
                    {
                        // A button holds the thumb when the thumb is within 6 px of its X; a thumb
                        // snapped to X − 2 is 2 px off, so it stays held.
                        if (Math.Abs(TranslateX - sliderBtnViewModel.X) < 6)
                        {
                            // Si la manipulation est hors magnétisme
                            if (Math.Abs(_startX + e.CumulativeManipulation.Translation.X - sliderBtnViewModel.X) > 6)
                            {
                                // The dragged position is more than 6 px from the button, so the
                                // thumb leaves it.
                                TranslateX = _startX + e.CumulativeManipulation.Translation.X;
                            }

                            // Sinon on magnétise
                            else
                            {
                                TranslateX = sliderBtnViewModel.X - 2;
                            }

                            e.Handled = true;
                            return;
                        }
                    }

                    // No button holds the thumb, so it follows the finger.
                    TranslateX = _startX + e.CumulativeManipulation.Translation.X;
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Picks the first button whose distance to TranslateX is within 1 px of the smallest
        /// distance, so the nearest button wins and near-ties go to the earlier one. The distance
        /// uses the raw X, without the 2 px offset.
        /// </summary>
        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            //Mise en magnétisme du thumb en fin de translation
            SliderBtnViewModel sliderBtnViewModel =
                ViewModel.BtnCollection.First(n => Math.Abs(Math.Abs(TranslateX - n.X) - ViewModel.BtnCollection.Min(button => Math.Abs(TranslateX - button.X))) < 1);

            // The chosen button is passed as sender to OnTouch; this handler does not move the
            // thumb itself.
            ViewModel.OnTouch(sliderBtnViewModel, new EventArgs());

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

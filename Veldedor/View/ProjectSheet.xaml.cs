/*
 * Drives a project sheet that the user drags, flicks and turns by touch and scrolls with buttons
 * or a vertical drag; its gallery slides one step whenever the selector's index changes. The
 * manipulation handlers keep a rotation in the sheet's RenderTransform and an accumulated
 * translation. Each manipulation writes ViewModel.ScreenPos.InitPoint plus that translation to
 * ViewModel.ScreenPos.CurrentPoint. The mode fields are reset on each Starting and Completed
 * event, and a flick carried past the container edge is turned back with damped movement. Dispose,
 * called on Unloaded, stops the timer, drops the transforms and the storyboard, and empties the
 * gallery images and handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Veldedor.Core.Helpers;
using Veldedor.Model.Event;
using Veldedor.View.UiElements.Selector;
using Veldedor.ViewModel;

namespace Veldedor.View
{
    /// <summary>
    ///     Logique d'interaction pour ProjectSheet.xaml
    /// </summary>
    public partial class ProjectSheet : IDisposable
    {
        private TransformGroup _mTransformGroup = new TransformGroup();
        private TranslateTransform _mTranslation;
        private RotateTransform _mRotation;
        
        private readonly bool _mAllowRotation;
        private readonly bool _mAllowTranslation;
        /// <summary>
        /// Set once an inertial delta finds the sheet past the container edge; from then until
        /// Completed, deltas are replayed at one eighth instead of being clamped.
        /// </summary>
        private bool _isComingBack;
        /// <summary>
        /// Out value of ElementPastBoundary; the code reads only whether each component is nonzero.
        /// </summary>
        private Vector _pastEdgeVector;
        /// <summary>
        /// True when the rebound reverses X deltas; set from _pastEdgeVector and cleared at each
        /// gesture start.
        /// </summary>
        private bool _isLeftRight;
        /// <summary>
        /// Kept so Dispose can remove the last gallery slide.
        /// </summary>
        private Storyboard _sb;

        /// <summary>
        /// Same as _isLeftRight, for Y deltas.
        /// </summary>
        private bool _isUpDown;
        /// <summary>
        /// Exists only when the text overflows; every scroll handler checks it for null, so without
        /// overflow the buttons do nothing.
        /// </summary>
        private DispatcherTimer _scrollTimer;

        public ProjectSheetViewModel ViewModel {
            get { return DataContext as ProjectSheetViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Gesture mode 0, 1 or 2, chosen in OnManipulationDelta.
        /// </summary>
        private int _manipulatedId;

        public ProjectSheet()
        {
            InitializeComponent();

            //Gestion mouvement de l'image selectionnée

            _mRotation = new RotateTransform(0);
            _mTransformGroup.Children.Add(_mRotation);

            _mTranslation = new TranslateTransform(0, 0);

            _mAllowRotation = true;
            _mAllowTranslation = true;

            // Only the rotation is in this group, and the origin (0.5, 0.5) makes it turn the
            // sheet around its center.
            RenderTransform = _mTransformGroup;
            RenderTransformOrigin = new Point(0.5, 0.5); // point de transformation

            // Loaded priority waits until layout has run, so ScrollableHeight reflects the actual
            // content.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => {
                if (ScrollViewer.ScrollableHeight > 0) {
                    ScrollDown.Visibility = Visibility.Visible;
                
                    _scrollTimer = new DispatcherTimer();
                    _scrollTimer.Tick += ScrollTimerOnTick;
                    // Ticks every 25 ms and each tick moves 4 units, about 160 units per second
                    // while a button is held.
                    _scrollTimer.Interval = new TimeSpan(0, 0, 0, 0, 25);
                } else {
                    ScrollDown.Visibility = Visibility.Hidden;
                }

                // Unsubscribed in OnDataContextChanged when the view model leaves.
                ViewModel.SelectorViewModel.IndexChanged += OnIndexChanged;
            }));
            Unloaded += OnUnloaded;
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// A closed sheet leaves the Shell's list, whose container hands this view WPF's
        /// disconnected item before Unloaded: the selector is unhooked from the view model that
        /// leaves, so a closed view no longer slides.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Also runs when Dispose nulls the view model, so IndexChanged is released on that
            // path too.
            var oldViewModel = e.OldValue as ProjectSheetViewModel;
            if (oldViewModel != null) oldViewModel.SelectorViewModel.IndexChanged -= OnIndexChanged;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }


        
        private void ScrollTimerOnTick(object sender, EventArgs eventArgs)
        {
            // Tag holds the button pressed in ScrollDown_OnTouchDown, which sets the direction of
            // every tick.
            Dispatcher.Invoke(new Action(() => {
                var scrollDir = _scrollTimer.Tag as UiElements.Button.BackBtn;
                Scroll(scrollDir);
            }));
        }

        private void ScrollUp_OnTouchUp(object sender, TouchEventArgs e)
        {
            if (_scrollTimer != null) {
                _scrollTimer.Stop();
                // Recomputes both arrows from the final offset: ScrollUp hides at 0, and
                // ScrollDown hides once the offset reaches ScrollableHeight.
                ScrollUp.Visibility = ScrollViewer.VerticalOffset > 0 ? Visibility.Visible : Visibility.Hidden;
                ScrollDown.Visibility = ScrollViewer.VerticalOffset >= ScrollViewer.ScrollableHeight
                    ? Visibility.Hidden
                    : Visibility.Visible;
            }

            e.Handled = true;
        }

        private void ScrollDown_OnTouchDown(object sender, TouchEventArgs e)
        {
            if (_scrollTimer != null) {
                // The sender is stored so each tick scrolls the way of the pressed button, and one
                // step is taken at once so a short touch still moves.
                _scrollTimer.Tag = sender;
                var scrollDir = sender as UiElements.Button.BackBtn;
                Scroll(scrollDir);
                _scrollTimer.Start();
            }

            e.Handled = true;
        }

        private void Scroll(UiElements.Button.BackBtn scrollDir)
        {
            // The direction comes from the button's Name, and any other name leaves the offset as
            // it is; offset 96 with ScrollableHeight 100 goes to 100 on ScrollDown, while 0 stays
            // 0 on ScrollUp.
            if (scrollDir.Name == "ScrollDown" && ScrollViewer.VerticalOffset < ScrollViewer.ScrollableHeight)
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + 4);
            if (scrollDir.Name == "ScrollUp" && ScrollViewer.VerticalOffset > 0)
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset - 4);
			ScrollUp.Visibility = ScrollViewer.VerticalOffset > 0 ? Visibility.Visible : Visibility.Hidden;
        }

        public void OnInfoScroll(double verticalOffset)
        {
            // Subtracting the finger's delta makes the text follow it: a drag of -12 at offset 100
            // scrolls to 112.
            ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset - verticalOffset);
        }

        private void OnIndexChanged(object sender, EventArgs eventArgs)
        {
            // A change that arrives while a slide runs is dropped, so slides never overlap; only
            // SelectionEventArgs carry the direction.
            if (ViewModel.Animating) return;
            var args = eventArgs as SelectionEventArgs;
            if (args != null) StartTranslation(args.Positif);
        }

        // TRANSITION GALERIE
        private void StartTranslation(bool positif)
        {
            ViewModel.Animating = true;
            // Positif moves Gallery.Offset up by one, otherwise down: from 3 it animates to 4 or
            // to 2 over one second, and HoldEnd keeps the end value.
            var targetOffset = positif ? 1 : -1;
            DoubleAnimation translation = new DoubleAnimation(Gallery.Offset, Gallery.Offset + targetOffset,
               TimeSpan.FromSeconds(1), FillBehavior.HoldEnd);
            translation.BeginTime = TimeSpan.FromSeconds(0);

            _sb = new Storyboard();

            Storyboard.SetTarget(translation, Gallery);
            Storyboard.SetTargetProperty(translation, new PropertyPath("(Offset)"));

            _sb.Children.Add(translation);
            // Animating is cleared only when the slide ends, and a sheet whose view model was
            // dropped meanwhile skips it.
            _sb.Completed += (a, b) => {
                if (ViewModel != null)
                    ViewModel.Animating = false;
            };
            _sb.Begin();
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // A closed sheet ignores the rest of its inertia, which WPF goes on raising after removal.
            if (ViewModel == null) return;

            // Turning the screen delta by minus the sheet's angle expresses it in the sheet's own
            // axes: at 90 degrees, a rightward drag of (10, 0) becomes (0, -10), a vertical move
            // for mode choice and text scrolling.
            RotateTransform inverseRotation = new RotateTransform(-_mRotation.Angle);
            Point translationRelativeToSheet =
                inverseRotation.Transform(new Point(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y));

            // A touch that has neither moved 10 units nor turned is still a tap: nothing moves, and
            // OnManipulationInertiaStarting cancels it.
            if (_manipulatedId == 0 && e.CumulativeManipulation.Translation.Length < 10 && e.CumulativeManipulation.Rotation == 0) return;

            // The mode is fixed on the first delta past the tap and reset to 0 on Starting and
            // Completed. Mode 1 means a mostly vertical drag starting on ScrollViewer scrolls the
            // text. Anything else is mode 2, which moves the sheet.
            if (_manipulatedId == 0) {
                if (Equals(e.OriginalSource, ScrollViewer) && Math.Abs(translationRelativeToSheet.Y) > Math.Abs(translationRelativeToSheet.X)) {
                    _manipulatedId = 1;
                } 
                else {
                    _manipulatedId = 2;
                }
            }

            if (_manipulatedId == 1) {
                // Scrolling informations
                OnInfoScroll(translationRelativeToSheet.Y);
            }
            else if (_manipulatedId == 2) {
                // Translating sheet

                if (_mAllowRotation && Math.Abs(e.DeltaManipulation.Rotation) > 0) {
                    // The angle is kept from 0 up to 360: 10 turned by -30 gives -20, then 340,
                    // and 350 turned by 20 gives 370, then 10.
                    _mRotation.Angle += e.DeltaManipulation.Rotation;
                    if (_mRotation.Angle < 0) _mRotation.Angle = 360 + _mRotation.Angle;
                    _mRotation.Angle %= 360;
                }

                // Until a flick crosses the edge, movement is clamped per axis by the checks
                // below.
                if (_mAllowTranslation) {
                    if (e.IsInertial &&
                        this.ElementPastBoundary(App.MainContainer, out _pastEdgeVector)) {
                        if (_isComingBack) {
                            _isLeftRight = Math.Abs(_pastEdgeVector.X) > 0;
                            _isUpDown = Math.Abs(_pastEdgeVector.Y) > 0;
                        }

                        _isComingBack = true;
                    }

                    if (!_isComingBack) {
                        FrameworkElement inContainer = App.MainContainer;
                        // Bounds are taken in the container's coordinates, the same container set
                        // as ManipulationContainer in OnManipulationStarting.
                        if (inContainer != null && IsDescendantOf(inContainer)) {
                            Rect transformedBounds =
                                TransformToAncestor(inContainer)
                                    .TransformBounds(
                                        new Rect(0.0, 0.0, ActualWidth, ActualHeight));

                            // X moves freely while more than half the sheet's width stays inside
                            // on the right and more than a third on the left; past either limit
                            // only a delta heading back is applied. With container width 1920 and
                            // sheet width 600, a right edge at 2230 gives 1930, which is past the
                            // limit, so +5 is ignored and -5 applied.
                            if ((((transformedBounds.Right - ActualWidth/2 >= inContainer.ActualWidth) && (e.DeltaManipulation.Translation.X < 0))
                                 || ((transformedBounds.Left + (ActualWidth * 2 / 3) <= 0) && (e.DeltaManipulation.Translation.X > 0)))
                                  ||  (transformedBounds.Right - ActualWidth / 2 < inContainer.ActualWidth && transformedBounds.Left + ActualWidth * 2 / 3 > 0)) 
                            {
                                _mTranslation.X += e.DeltaManipulation.Translation.X;
                            }


                            // Same rule for Y: more than half the height must stay inside at the
                            // bottom and more than a third at the top.
                            if ((((transformedBounds.Bottom - ActualHeight / 2 >= inContainer.ActualHeight) && (e.DeltaManipulation.Translation.Y < 0))
                                 || ((transformedBounds.Top + (ActualHeight * 2 / 3) <= 0) && (e.DeltaManipulation.Translation.Y > 0))) 
                                 ||  (transformedBounds.Bottom - ActualHeight / 2 < inContainer.ActualHeight && transformedBounds.Top + ActualHeight * 2 / 3 > 0)) 
                            {
                                _mTranslation.Y += e.DeltaManipulation.Translation.Y;
                            }
                        }
                    }

                    // The rebound replays each inertial delta at one eighth, reversed on the axes
                    // that crossed the edge: a delta of 16 on a reversed X axis subtracts 2, and
                    // on a free axis adds 2.
                    if(_isComingBack && e.IsInertial )
                    {
                        if (_isLeftRight) {
                            _mTranslation.X -= e.DeltaManipulation.Translation.X / 8;
                        } else {
                            _mTranslation.X += e.DeltaManipulation.Translation.X / 8;
                        }

                        if (_isUpDown) {
                            _mTranslation.Y -= e.DeltaManipulation.Translation.Y / 8;
                        } else {
                            _mTranslation.Y += e.DeltaManipulation.Translation.Y / 8;
                        }
                    }
                
                    ViewModel.ScreenPos.CurrentPoint = new Point(ViewModel.ScreenPos.InitPoint.X + _mTranslation.X,
                        ViewModel.ScreenPos.InitPoint.Y + _mTranslation.Y);

                    // Only mode 2 with translation allowed marks the delta handled.
                    e.Handled = true;
                }
            }
        }


        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Clears the rebound state and the mode so the next gesture starts fresh.
            _isComingBack = false;
            _pastEdgeVector.X = _pastEdgeVector.Y = 0;
            e.Handled = true;
            _manipulatedId = 0;
        }

        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            ViewModel.OnManipulationStarting();
            // A new gesture bounces on its own axes, not on those of the previous one.
            _isLeftRight = _isUpDown = false;
            // Deltas are reported against App.MainContainer, so the sheet's own rotation and
            // translation do not change their frame.
            e.ManipulationContainer = App.MainContainer;
            e.Handled = true;
            _manipulatedId = 0;
        }

        private void OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            // A tap is cancelled: WPF then replays the touch as a click, which runs the
            // MouseBinding of the button under the finger.
            if (_manipulatedId == 0) {
                e.Cancel();
                return;
            }
            // A low deceleration lets a flick glide; WPF reads it in device-independent units per
            // millisecond squared.
            e.TranslationBehavior = new InertiaTranslationBehavior { DesiredDeceleration = 0.005 };
            e.Handled = true;
        }

        /// <summary>
        /// The zoom button toggles its own state first; the sheet then pauses or restarts the
        /// slideshow from that state.
        /// </summary>
        private void ZoomBtn_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.ZoomBtnViewModel.TouchCommand.Execute(null);
            ViewModel.TouchCommand.Execute(null);
        }

        public void Dispose()
        {
            // The timer is unhooked and stopped first, so no tick scrolls a sheet that is being
            // torn down.
            if ( _scrollTimer != null ) {
                _scrollTimer.Tick -= ScrollTimerOnTick;
                _scrollTimer.Stop();
                _scrollTimer.IsEnabled = false;
            }
            Unloaded -= OnUnloaded;
            
            if (_mTransformGroup != null && _mTransformGroup.Children != null)
            {
                _mTransformGroup.Children.Clear();
            }
            _mTransformGroup = null;
            _mTranslation = null;
            _mRotation = null;

            if (_sb != null)
            {
                // Stops the last slide's animation before the storyboard is dropped.
                _sb.Remove();
                _sb.Children.Clear();
                _sb = null;
            }
            _scrollTimer = null;

            // The UI part runs only on the dispatcher thread. From another thread, only the timer,
            // transforms and storyboard above are released.
            if (Dispatcher.CheckAccess()) {
                if (ViewModel != null) {
                    // On the dispatcher thread these Invoke calls run inline and in order, so each
                    // block sees what the previous one left.
                    Dispatcher.Invoke(new Action(() => {
                        if (ViewModel != null) {
                            ViewModel.SelectorViewModel.IndexChanged -= OnIndexChanged;
                        }
                    }));
                }

                Dispatcher.Invoke(new Action(() => {
                    if (InfoBlock != null && InfoBlock.Document != null) {
                        InfoBlock.Document = null;
                        InfoBlock = null;
                    }
                    RenderTransform = null;
                }));

                Dispatcher.Invoke(new Action(() => {
                    // Without an image list this block returns at once, and the gallery, view
                    // model and manipulation handlers below stay as they are.
                    if (ViewModel == null || ViewModel.Model == null || ViewModel.Model.ImageList == null) return;

                    foreach (var item in ViewModel.Model.ImageList) {
                        // Only items whose grid is found have their bitmap stream disposed, their
                        // source cleared and their grid children removed.
                        var container = Gallery.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                        var grid = Ui.GetChildOfType<Grid>(container);
                        if (grid != null) {
                            var presenter = grid.Children[0] as ContentPresenter;
                            var img = Ui.GetChildOfType<System.Windows.Controls.Image>(presenter);

                            var bitmap = img.Source as BitmapImage;
                            if (bitmap != null) {
                                var ms = bitmap.StreamSource;
                                if (ms != null) ms.Dispose();
                            }
                            img.Source = null;

                            if (presenter != null) presenter.Content = null;

                            grid.Children.Clear();
                        }

                        if (container != null) container.Content = null;
                    }


                    // Nulling the view model clears DataContext, which raises OnDataContextChanged
                    // for the old model.
                    ViewModel = null;
                    DataContext = null;
                    Gallery = null;


                    if (ProjectSheetContent != null) {
                        // Detached from ProjectSheetContent, so its gesture events no longer call
                        // these handlers.
                        ProjectSheetContent.ManipulationStarting -= OnManipulationStarting;
                        ProjectSheetContent.ManipulationDelta -= OnManipulationDelta;
                        ProjectSheetContent.ManipulationInertiaStarting -= OnManipulationInertiaStarting;
                        ProjectSheetContent.ManipulationCompleted -= OnManipulationCompleted;
                    }
                }));
            }
        }

        ~ProjectSheet()
        {
            // The finalizer thread is not the dispatcher thread, so this check keeps Dispose from
            // running there.
            if (Dispatcher.CheckAccess()) Dispose();
        }
    }
}

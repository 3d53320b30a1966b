/*
 * Runs a touch-driven sheet that the user can drag and rotate, and whose info area can be scrolled
 * by a finger or by held arrow buttons. Each gesture is routed once, on its first delta, either to
 * scrolling the ScrollViewer or to rotating and translating the sheet; the translation is reported
 * to the view model's ScreenPos. During inertia, a sheet that passes the container's edge reverses
 * onto a damped path back. Index changes from the selector view model animate the gallery one step
 * per change, and the view model's Animating flag blocks overlapping steps. Dispose, called on
 * Unloaded, releases timers, transforms, image streams and handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using RallaTro.Core.Animation;
using RallaTro.Core.Helpers;
using RallaTro.Core.UiComponents;
using RallaTro.Model.Event;
using RallaTro.View.UiElements.Button;
using RallaTro.ViewModel;
 

namespace RallaTro.View
{
    public partial class ProjectSheet : IDisposable
    {
        #region Fields

        /// <summary>
        /// Not added to _mTransformGroup; its accumulated offsets only feed
        /// ViewModel.ScreenPos.CurrentPoint.
        /// </summary>
        private TranslateTransform _mTranslation;
        /// <summary>
        /// The sheet's rotation, kept in the range 0 to 360 degrees. OnManipulationDelta uses it to
        /// turn screen deltas back into the sheet's own axes.
        /// </summary>
        private RotateTransform _mRotation;
        private TransformGroup _mTransformGroup = new TransformGroup();
        private readonly bool _mAllowRotation;
        private readonly bool _mAllowTranslation;

        /// <summary>
        /// Set once an inertial move has carried the sheet past the container's edge; from then on,
        /// inertia is damped and reversed until the manipulation completes.
        /// </summary>
        private bool _isComingBack;
        private Vector _pastEdgeVector;
        private bool _isLeftRight;
        private Storyboard _sb;
        private bool _isUpDown;
        private System.Windows.Threading.DispatcherTimer _scrollTimer;

        #region RawData Mode

        /// <summary>
        /// Routing for the current gesture: 0 means not yet decided, 1 means scroll the info area
        /// and 2 means move and rotate the sheet. It is reset at the start and at the end of each
        /// manipulation.
        /// </summary>
        private int _manipulatedId;
        #endregion
        
        #region : Public Properties :

        public ProjectSheetViewModel ViewModel
        {
            get
            {
                return DataContext as ProjectSheetViewModel;
            }
            set
            {
                DataContext = value;
            }
        }
        #endregion

        #endregion //Fields

        #region Constructor

        public ProjectSheet()
        {
            InitializeComponent();
            _mRotation = new RotateTransform(0);
            _mTransformGroup.Children.Add(_mRotation);
            _mTranslation = new TranslateTransform(0, 0);

            _mAllowRotation = true;
            _mAllowTranslation = true;
            
            // The centered origin makes the sheet rotate about its middle rather than its top-left
            // corner.
            RenderTransform = _mTransformGroup;
            RenderTransformOrigin = new Point(0.5, 0.5);

           
            // Loaded priority defers this until layout has run, so ScrollableHeight reflects the
            // real content. By then DataContext must already hold a ProjectSheetViewModel for the
            // subscription below.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, (Action)(() =>
            {
                if (ScrollViewer.ScrollableHeight > 0)
                {
                    ScrollDown.Visibility = Visibility.Visible;
                    // The timer exists only when the content overflows; otherwise it stays null
                    // and the arrow touch handlers do nothing.
                    _scrollTimer = new System.Windows.Threading.DispatcherTimer();
                    _scrollTimer.Tick += ScrollTimerOnTick;
                    // A tick every 25 ms, with Scroll moving 4 units per tick, gives about 160
                    // units per second while an arrow is held.
                    _scrollTimer.Interval = new TimeSpan(0, 0, 0, 0, 25);

                }
                else
                {
                    ScrollDown.Visibility = Visibility.Hidden;
 
                }

                ViewModel.SelectorViewModel.IndexChanged += OnIndexChanged;

            }));


            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        private void ScrollTimerOnTick(object sender, EventArgs eventArgs)
        {
            Dispatcher.Invoke(() =>
            {
                  // Tag holds the button that started the hold, set by ScrollDown_OnTouchDown, so
                  // one timer serves both directions.
                  var scrollDir = _scrollTimer.Tag as BackBtn;
                  Scroll(scrollDir);
            });
        }
        private void ScrollUp_OnTouchUp(object sender, TouchEventArgs e)
        {
            if (_scrollTimer != null)
            {
                _scrollTimer.Stop();
                // Both arrows are refreshed here because Scroll updates only ScrollUp. For
                // example, at the bottom (offset equal to ScrollableHeight) ScrollDown is hidden.
                ScrollUp.Visibility = ScrollViewer.VerticalOffset > 0 ? Visibility.Visible : Visibility.Hidden;
                ScrollDown.Visibility = ScrollViewer.VerticalOffset >= ScrollViewer.ScrollableHeight ? Visibility.Hidden : Visibility.Visible;
            }

            e.Handled = true;
        }

        
        private void ScrollDown_OnTouchDown(object sender, TouchEventArgs e)
        {
            if (_scrollTimer != null)
            {
                _scrollTimer.Tag = sender;

                var scrollDir = sender as BackBtn;
                // One immediate step makes a short tap scroll even if it ends before the first 25
                // ms tick.
                Scroll(scrollDir);
                _scrollTimer.Start();
            }

            e.Handled = true;
        }

        private void Scroll(BackBtn scrollDir)
        {

            // Direction is chosen by the element's Name. A button with any other name does not
            // scroll, but the ScrollUp visibility below is still refreshed.
            if (scrollDir.Name == "ScrollDown" && ScrollViewer.VerticalOffset < ScrollViewer.ScrollableHeight)
            {
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + 4);
            }

            if (scrollDir.Name == "ScrollUp" && ScrollViewer.VerticalOffset > 0)
            {
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset - 4);
            }

            ScrollUp.Visibility = ScrollViewer.VerticalOffset > 0 ? Visibility.Visible : Visibility.Hidden;
        }

        public void OnInfoScroll(double verticalOffset)
        {
            // The delta is subtracted so the content follows the finger: a downward drag of 10 at
            // offset 50 gives offset 40.
            ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset - verticalOffset);
        }

        private void OnIndexChanged(object sender, EventArgs eventArgs)
        {
            // A step already in progress makes this change be ignored rather than queued.
            if (ViewModel.Animating)
            {
                return;
            }

            var e = eventArgs as SelectionEventArgs;
            if (e != null)
            {
                StartTranslation(e.Positif);
            }
        }

        private void StartTranslation(bool positif)
        {
            ViewModel.Animating = true;
            var value = positif ? 1 : -1;

            // Moves Offset by exactly one item over one second; with Offset 2 and positif true it
            // animates to 3. HoldEnd keeps the final value after the storyboard ends, so the next
            // step starts from it.
            var animation1 = new DoubleAnimation(Gallery.Offset, Gallery.Offset + value,
                                                                     new Duration(TimeSpan.FromSeconds(1)),
                                                                     FillBehavior.HoldEnd)
            {
                    BeginTime = TimeSpan.FromSeconds(0)
            };
            _sb = new Storyboard();
            Storyboard.SetTarget(animation1, Gallery);
            Storyboard.SetTargetProperty(animation1, new PropertyPath("(Offset)"));
            _sb.Children.Add(animation1);
            // The null check matters because Dispose clears the DataContext, which may happen
            // before the animation finishes.
            _sb.Completed += (sender, e) =>
            {
                if (ViewModel != null)
                {
                    ViewModel.Animating = false;
                }

                
            };
            _sb.Begin();
        }

        /// <summary>
        /// Move image, scroll Projection on manipulation delta
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Rotating the delta by the negative angle expresses the finger movement in the
            // sheet's own axes, so "vertical" below means along the sheet even when it is turned.
            var rotationTransform = new RotateTransform(-_mRotation.Angle);
            var p = rotationTransform.Transform(new Point(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y));

            if (ViewModel == null) return;
            // The route is fixed on the first delta of a gesture: a mostly vertical drag that
            // starts on the ScrollViewer scrolls, and anything else moves the sheet. It then stays
            // fixed until reset.
            if (_manipulatedId == 0)
                if (Equals(e.OriginalSource, ScrollViewer) && (Math.Abs(p.Y) > Math.Abs(p.X)))
                    _manipulatedId = 1;
                else
                    _manipulatedId = 2;

            if (_manipulatedId == 1)
            {
                OnInfoScroll(p.Y);
            }
            if (_manipulatedId == 2)
            {
                if (_mAllowRotation && Math.Abs(e.DeltaManipulation.Rotation) > 0)
                {
                    _mRotation.Angle += e.DeltaManipulation.Rotation;

                    // Wraps negative angles before the modulo: 10 plus a delta of -15 gives -5,
                    // which becomes 355. Likewise 350 plus 20 gives 370, and the modulo turns that
                    // into 10.
                    if (_mRotation.Angle < 0)
                    {
                        _mRotation.Angle = 360 + _mRotation.Angle;
                    }

                    _mRotation.Angle %= 360;
                }

                if (_mAllowTranslation)
                {
                    // On the first inertial delta past the edge, _isComingBack is still false, so
                    // the bounce axes are recorded only from the next such delta. Until then the
                    // flags keep the values cleared in OnManipulationStarting.
                    if (e.IsInertial && Ui.ElementPastBoundary(this, App.MainContainer, out _pastEdgeVector))
                    {
                        if (_isComingBack)
                        {
                            _isLeftRight = (Math.Abs(_pastEdgeVector.X) > 0);
                            _isUpDown = (Math.Abs(_pastEdgeVector.Y) > 0);
                        }

                        _isComingBack = true;
                    }

                    if (_isComingBack == false)
                    {
                        var element = this;
                        var stage = App.MainContainer;
                        if (stage != null && element != null && element.IsDescendantOf(stage))
                        {
                            var itemBounds = element.TransformToAncestor(stage).TransformBounds(
                                new Rect(0, 0, element.ActualWidth, element.ActualHeight));
                            // An axis accepts movement while the sheet is inside its limits, or
                            // when it is beyond a limit and moving back. With width 300 and stage
                            // width 1000, X moves freely while the right edge is under 1150 and
                            // the left edge is above -200.
                            if ((itemBounds.Right - element.ActualWidth / 2 >= stage.ActualWidth &&
                                 e.DeltaManipulation.Translation.X < 0)
                                || (itemBounds.Left + (element.ActualWidth * 2 / 3) <= 0 &&
                                    e.DeltaManipulation.Translation.X > 0)
                                ||
                                (itemBounds.Right - element.ActualWidth / 2 < stage.ActualWidth &&
                                 itemBounds.Left + (element.ActualWidth * 2 / 3) > 0))
                                _mTranslation.X += e.DeltaManipulation.Translation.X;


                            if (itemBounds.Bottom - element.ActualHeight / 2 >= stage.ActualHeight &&
                                e.DeltaManipulation.Translation.Y < 0
                                || (itemBounds.Top + (element.ActualHeight * 2 / 3) <= 0 &&
                                    e.DeltaManipulation.Translation.Y > 0)
                                ||
                                (itemBounds.Bottom - element.ActualHeight / 2 < stage.ActualHeight &&
                                 itemBounds.Top + (element.ActualHeight * 2 / 3) > 0))
                                _mTranslation.Y += e.DeltaManipulation.Translation.Y;
                        }
                    }

                    // During the bounce, inertia is cut to one eighth and reversed on each axis
                    // that crossed the edge. For example, a delta X of 16 becomes -2 when
                    // _isLeftRight is set.
                    if (_isComingBack && e.IsInertial)
                    {
                        if (_isLeftRight)
                            _mTranslation.X -= e.DeltaManipulation.Translation.X / 8;

                        else
                            _mTranslation.X += e.DeltaManipulation.Translation.X / 8;

                        if (_isUpDown)
                            _mTranslation.Y -= e.DeltaManipulation.Translation.Y / 8;
                        else
                            _mTranslation.Y += e.DeltaManipulation.Translation.Y / 8;
                    }

                    // The published position is the view model's initial point plus the total
                    // translation so far.
                    ViewModel.ScreenPos.CurrentPoint = new Point(ViewModel.ScreenPos.InitPoint.X + _mTranslation.X, ViewModel.ScreenPos.InitPoint.Y + _mTranslation.Y);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Event raised on manipulation's end.
        /// </summary>
        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            _isComingBack = false;
            // Clears the edge vector so a stale value cannot affect the next gesture.
            _pastEdgeVector.X =  _pastEdgeVector.Y = 0;
            e.Handled = true;
            _manipulatedId = 0;
        }

        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            ViewModel.OnManipulationStarting();
            // A new gesture bounces on its own axes, not on those of the previous one.
            _isLeftRight = _isUpDown = false;
            // Deltas are measured relative to the main container, which is also the stage used for
            // the edge checks in OnManipulationDelta.
            e.ManipulationContainer = App.MainContainer;
            e.Handled = true;
            _manipulatedId = 0;
        }

        private void OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            e.TranslationBehavior = new InertiaTranslationBehavior
            { DesiredDeceleration = 0.005 };
            e.Handled = true;
        }

        public void Dispose()
        {
            if (_scrollTimer != null)
            {
                _scrollTimer.Tick -= ScrollTimerOnTick;
                _scrollTimer.Stop();
                // The Tick handler is removed first, so a tick already queued cannot reach Scroll
                // after the timer is cleared.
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
                // Removing the storyboard releases the value HoldEnd was keeping on
                // Gallery.Offset.
                _sb.Remove();
                _sb.Children.Clear();
                _sb = null;
            }
            _scrollTimer = null;

            // Off the UI thread this is false, so only the timer and transform cleanup above
            // runs there.
            if (Dispatcher.CheckAccess())
            {

                if (ViewModel != null)
                {
                    // On the UI thread, Invoke runs its delegate at once, so these blocks run in
                    // order before Dispose returns.
                    Dispatcher.Invoke(() =>
                    {
                        if (ViewModel != null)
                        {
                            ViewModel.SelectorViewModel.IndexChanged -= OnIndexChanged;
                        }
                    });
                }

 
                Dispatcher.Invoke(() =>
                {

                    if (InfoBlock != null && InfoBlock.Document != null)
                    {
                        InfoBlock.Document = null;
                        InfoBlock = null;
                    }
                    RenderTransform = null;
                });

                Dispatcher.Invoke(() =>
                {
                    if (ViewModel == null || ViewModel.Model == null || ViewModel.Model.ImageList == null) return;


                    // Only realized items have containers; ContainerFromItem returns null for the
                    // others, and they are skipped.
                    foreach (var i in ViewModel.Model.ImageList)
                    {
                        var container = (Gallery.ItemContainerGenerator.ContainerFromItem(i) as ListBoxItem);
                        if (container == null) continue;

                        var grid = container.GetChildOfType<Grid>();
                        if (grid != null)
                        {
                            var cp = grid.Children[0] as ContentPresenter;
                            var img = cp.GetChildOfType<Image>();

                            var bi = img.Source as BitmapImage;
                            if (bi != null)
                            {
                                // Disposing the bitmap's source stream and clearing each reference
                                // lets the image data be released once the sheet is gone.
                                var stream = bi.StreamSource;
                                if (stream != null)
                                {
                                    stream.Dispose();
                                }
                            }

                            img.Source = null;
                            if (cp != null)
                            {
                                cp.Content = null;
                            }
                            grid.Children.Clear();
                        }
                        if (container != null)
                        {
                            container.Content = null;
                        }
                    }

                    // Clearing the view model must come after the loop above, which reads
                    // ImageList through it.
                    ViewModel = null;
                    DataContext = null;
                    Gallery = null;

                    if (ProjectSheetContent != null)
                    {
                        // Unhooking these handlers stops any gesture in progress from reaching
                        // fields that were nulled above.
                        ProjectSheetContent.ManipulationStarting -= OnManipulationStarting;
                        ProjectSheetContent.ManipulationDelta -= OnManipulationDelta;
                        ProjectSheetContent.ManipulationInertiaStarting -= OnManipulationInertiaStarting;
                        ProjectSheetContent.ManipulationCompleted -= OnManipulationCompleted;
                    }
                });
            }
        }

        /// <summary>
        /// Dispose runs from Unloaded, and here only on the UI thread, since it touches UI objects.
        /// The null checks above let a second pass skip what is already released.
        /// </summary>
        ~ProjectSheet()
        {
            // Off the UI thread, the finalizer does nothing, since Dispose touches UI objects.
            if (Dispatcher.CheckAccess()) Dispose();
        }
            #endregion //Constructor
    }
}

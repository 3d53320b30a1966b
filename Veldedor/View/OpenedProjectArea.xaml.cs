/*
 * Lets a touch gesture on the sheet of an opened project zone either drag the whole zone across
 * App.MainContainer or scroll a list inside the sheet. ManipulationStarting sets _manipulatedId to
 * 0 ("undecided"). The first deltas that go far enough pick a mode: 1 scrolls an InfoSheetScreen,
 * 2 scrolls a SheetScreen from a PoiListBtn, and 3 moves the zone through _mTranslation, whose
 * offset is written back to ViewModel.ScreenPos. Inertia is cancelled while the mode is still 0,
 * and ManipulationCompleted clears the mode and the edge-bounce state. A separate pan-and-zoom
 * handler moves the image and its point-of-interest canvas through one shared TransformGroup.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Veldedor.Core.Helpers;
using Veldedor.ViewModel;

namespace Veldedor.View
{
    public partial class OpenedProjectArea : IDisposable
    {
        /// <summary>
        /// Gesture mode for the current manipulation: 0 undecided or a tap, 1 info-screen scroll, 2
        /// sheet-list scroll, 3 zone drag. Once it leaves 0, it only goes back to 0 when a
        /// manipulation starts or completes.
        /// </summary>
        private int _manipulatedId;
        /// <summary>
        /// Pan and zoom applied together to Image and CanvasPoi, so the points stay over the same
        /// pixels of the image.
        /// </summary>
        private TranslateTransform _translate = new TranslateTransform();
        private ScaleTransform _scale = new ScaleTransform();
        private TransformGroup _transformGroup = new TransformGroup();
        private bool _isUpDown;
        /// <summary>
        /// Offset of the whole zone from ViewModel.ScreenPos.InitPoint; it only changes in drag
        /// mode 3.
        /// </summary>
        private TranslateTransform _mTranslation = new TranslateTransform();
        /// <summary>
        /// Set during inertia once the zone has passed the container's boundary. From then on the
        /// free drag stops and only the damped inertia below moves the zone.
        /// </summary>
        private bool _isComingBack;
        private Vector _pastEdgeVector;
        /// <summary>
        /// Per axis, whether the inertial motion is reversed (true) or continued (false) while
        /// coming back. These flags are only updated on a boundary hit after the first one.
        /// </summary>
        private bool _isLeftRight;

        public ProjectAreaViewModel ViewModel
        {
            get { return DataContext as ProjectAreaViewModel; }
            set { DataContext = value; }
        }

        public OpenedProjectArea()
        {
            // Queued on the dispatcher, so the named elements do not exist yet when the
            // constructor returns. OnOpen also queues its work with InvokeAsync at the same
            // priority, so it runs after this.
            Dispatcher.InvokeAsync(InitializeComponent);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        public void OnOpen(object sender, EventArgs e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                // Translate is added before scale, so the pan is applied in unscaled units and
                // then scaled about the centre origin.
                _transformGroup.Children.Add(_translate);
                _transformGroup.Children.Add(_scale);

                Image.RenderTransform = _transformGroup;
                Image.RenderTransformOrigin = new Point(0.5, 0.5);

                CanvasPoi.RenderTransform = _transformGroup;
                CanvasPoi.RenderTransformOrigin = new Point(0.5, 0.5);

                // The outer transform is kept separate from the image's pan and zoom, so dragging
                // the zone does not change the image offset.
                var transformGroup = new TransformGroup();
                transformGroup.Children.Add(_mTranslation);
                RenderTransform = transformGroup;
                RenderTransformOrigin = new Point(0.5, 0.5);

                Unloaded += OnUnloaded;
                
                AreaSheet.ManipulationInertiaStarting += ManipulationBtn_OnManipulationInertiaStarting;
                AreaSheet.ManipulationStarting += ManipulationBtn_OnManipulationStarting;
                AreaSheet.ManipulationCompleted += ManipulationBtn_OnManipulationCompleted;
                AreaSheet.ManipulationDelta += ManipulationBtn_OnManipulationDelta;
            });
        }

        /// <summary>
        /// Needs InitializeComponent to have run, otherwise AreaSheet is still null. DataContext
        /// must be set first because ViewModel reads it back.
        /// </summary>
        public void BindToViewModel(ProjectAreaViewModel viewModel)
        {
            DataContext = viewModel;
            AreaSheet.DataContext = ViewModel.AssociatedSheet;
        }

        /// <summary>
        /// The transform fields are cleared on any thread. The rest of the teardown only happens on
        /// the UI thread. If it is called there a second time, the null checks skip the parts
        /// already released.
        /// </summary>
        public void Dispose()
        {
            Unloaded -= OnUnloaded;
            _scale = null;
            _translate = null;
            _mTranslation = null;

            // Need to gel with the UI thread
            if (!Dispatcher.CheckAccess()) return;

            if (_transformGroup != null)
            {
                _transformGroup.Children.Clear();
            }
            _transformGroup = null;

            // Here CheckAccess has returned true, so Invoke runs the delegate at once on this
            // thread.
            Dispatcher.Invoke(() =>
            {
                if (RenderTransform is TransformGroup)
                {
                    (RenderTransform as TransformGroup).Children.Clear();
                }
                RenderTransform = null;

                CanvasPoi.RenderTransform = null;

                if (AreaSheet != null)
                {
                    AreaSheet.ManipulationInertiaStarting -= ManipulationBtn_OnManipulationInertiaStarting;
                    AreaSheet.ManipulationStarting -= ManipulationBtn_OnManipulationStarting;
                    AreaSheet.ManipulationCompleted -= ManipulationBtn_OnManipulationCompleted;
                    AreaSheet.ManipulationDelta -= ManipulationBtn_OnManipulationDelta;
                    // The four handlers added in OnOpen are removed before the sheet is removed
                    // and disposed, so no later event reaches this view through it.
                    MainLayout.Children.Remove(AreaSheet);
                    AreaSheet.Dispose();
                }
                AreaSheet = null;  

                if (SliderContentControl != null)
                {
                    Grid.Children.Remove(SliderContentControl);
                    SliderContentControl.Content = null;
                }
                SliderContentControl = null;
                
                if (Image != null)
                {
                    Image.RenderTransform = null;
                    // Only a BitmapImage exposes a StreamSource, and that stream is disposed
                    // before the source is dropped.
                    if (Image.Source is System.Windows.Media.Imaging.BitmapImage)
                        (Image.Source as System.Windows.Media.Imaging.BitmapImage).StreamSource?.Dispose();
                    Image.Source = null;
                }
                Image = null;

                CanvasPoi.Children.Remove(ItemsControl);
                ImageGrid.Children.Remove(CanvasPoi);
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
                ImageGrid.Children.Clear();
                ZoneTitle.Children.Clear();
                Grid.Children.Clear();
                MainLayout.Children.Clear();
            });
        }

        ~OpenedProjectArea()
        {
            // The finalizer runs on the GC finalizer thread, where CheckAccess is false, so only
            // the lines before that check run.
            Dispose();
        }

        /// <summary>
        /// Pan is clamped so the scaled image cannot slide more than half its scaled excess over
        /// 380 units. Example: ActualWidth 1000 at scale 1.5 gives (1500−380)/2 = 560, so |X|·1.5
        /// must stay under 560, which means |X| &lt; 373.3. If the scaled width is under 380, the
        /// limit is negative and no pan is applied.
        /// </summary>
        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (Math.Abs(_translate.X + e.DeltaManipulation.Translation.X)*_scale.ScaleX < (Image.ActualWidth*_scale.ScaleX- 380) / 2)
            {
                _translate.X += e.DeltaManipulation.Translation.X;
            }
            if (Math.Abs(_translate.Y + e.DeltaManipulation.Translation.Y) * _scale.ScaleY < (Image.ActualHeight * _scale.ScaleY - 380)/2)
            {
                _translate.Y += e.DeltaManipulation.Translation.Y;
            }
            
            // A zoom step is accepted only if the new scale on either axis lands in [1.01, 2.0].
            // Starting from scale 1, a pinch must reach at least 1.01 before the zoom takes
            // effect.
            if (1.01 <= _scale.ScaleX * e.DeltaManipulation.Scale.X && _scale.ScaleX * e.DeltaManipulation.Scale.X <= 2.0
                || 1.01 <= _scale.ScaleY * e.DeltaManipulation.Scale.Y && _scale.ScaleY * e.DeltaManipulation.Scale.Y <= 2.0)
            {
                // When zooming out, the pan is pulled toward the centre by the square of the
                // factor. Example: a 0.9 step multiplies X by 0.81.
                if (e.DeltaManipulation.Scale.X < 1 || e.DeltaManipulation.Scale.Y < 1)
                {
                    _translate.X *= e.DeltaManipulation.Scale.X * e.DeltaManipulation.Scale.X;
                    _translate.Y *= e.DeltaManipulation.Scale.Y * e.DeltaManipulation.Scale.Y;
                }
                _scale.ScaleX *= e.DeltaManipulation.Scale.X;
                _scale.ScaleY *= e.DeltaManipulation.Scale.Y;
            }
            e.Handled = true;
        }

        private void ManipulationBtn_OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // A closed zone ignores the rest of its inertia, which WPF goes on raising after removal.
            if (ViewModel == null) return;
            if (ViewModel.ProjectAreaState != Model.EProjectAreaState.Open) return;

            var infoScreen = AreaSheet.SheetImg.GetChildOfType<InfoSheetScreen>();
            var sheetScreen = AreaSheet.SheetImg.GetChildOfType<SheetScreen>();

            // A touch that has neither moved 10 units nor turned is still a tap: nothing moves, and
            // ManipulationBtn_OnManipulationInertiaStarting cancels it.
            if (_manipulatedId == 0 && e.CumulativeManipulation.Translation.Length < 10 && e.CumulativeManipulation.Rotation == 0)
            {
                e.Handled = true;
                return;
            }

            // The mode is chosen from the first delta that passes the tap test. A mainly vertical
            // drag on the info ScrollViewer gives 1. A mainly vertical drag from a PoiListBtn
            // gives 2. Anything else gives 3.
            if (_manipulatedId == 0)
            {
                // Walks three levels up from the manipulation source. The result is null unless that
                // ancestor is a PoiListBtn (its Grid is the source).
                var poiListElement = (VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent((FrameworkElement)e.OriginalSource))) as UiElements.Button.PoiListBtn);
                if (infoScreen != null && Equals(e.OriginalSource, infoScreen.ScrollViewer)
                    && Math.Abs(e.DeltaManipulation.Translation.Y) > Math.Abs(e.DeltaManipulation.Translation.X))
                {
                    _manipulatedId = 1;
                }
                else if (sheetScreen != null && poiListElement != null
                    && Math.Abs(e.DeltaManipulation.Translation.Y) > Math.Abs(e.DeltaManipulation.Translation.X))
                {
                    // A vertical move of 0.1 or less leaves the mode at 0, so the next delta is
                    // classified again.
                    if (Math.Abs(e.DeltaManipulation.Translation.Y) > 0.1)
                    {
                        poiListElement.ViewModel.IsManipulated = true;
                        _manipulatedId = 2;
                    }
                }
                else
                {
                    _manipulatedId = 3;
                }
            }

            if (_manipulatedId == 1 && infoScreen != null)
            {
                infoScreen.OnInfoScroll(e.DeltaManipulation.Translation.Y);
            }
            if (_manipulatedId == 2 && sheetScreen != null)
            {
                sheetScreen.OnInfoScroll(e.DeltaManipulation.Translation.Y);
            }
            if (_manipulatedId == 3)
            {
                // This uses the helper's result for App.MainContainer. The first hit only sets
                // _isComingBack, and later hits record which axes are past the edge.
                if (e.IsInertial && this.ElementPastBoundary(App.MainContainer, out _pastEdgeVector))
                {
                    if (_isComingBack)
                    {
                        _isLeftRight = Math.Abs(_pastEdgeVector.X) > 0 ? true : false;
                        _isUpDown = Math.Abs(_pastEdgeVector.Y) > 0 ? true : false;
                    }
                    _isComingBack = true;
                }
                // Free drag, limited per axis. Past the far edge, only motion back toward the
                // container is taken.
                if (!_isComingBack)
                {
                    var parent = App.MainContainer;
                    if (parent != null && IsDescendantOf(parent))
                    {
                        var bounds = TransformToAncestor(parent).TransformBounds(new Rect(0, 0, ActualWidth, ActualHeight));

                        // With ActualWidth 600 and a 1920-wide parent, once bounds.Right reaches
                        // 2220 (2220−300 ≥ 1920) only leftward deltas are applied. Once
                        // bounds.Left reaches −400 (−400+400 ≤ 0) only rightward deltas are
                        // applied. Between these positions, both directions are applied.
                        if (bounds.Right - ActualWidth / 2 >= parent.ActualWidth && e.DeltaManipulation.Translation.X < 0 ||
                           (bounds.Left + (ActualWidth * 2 / 3) <= 0 && e.DeltaManipulation.Translation.X > 0) ||
                           (bounds.Right - ActualWidth / 2 < parent.ActualWidth && (bounds.Left + (ActualWidth * 2 / 3) > 0)))
                        {
                            _mTranslation.X += e.DeltaManipulation.Translation.X;
                        }

                        if (bounds.Bottom - ActualHeight / 2 >= parent.ActualHeight && e.DeltaManipulation.Translation.Y < 0 ||
                           (bounds.Top + (ActualHeight * 2 / 3) <= 0 && e.DeltaManipulation.Translation.Y > 0) ||
                           (bounds.Bottom - ActualHeight / 2 < parent.ActualHeight && (bounds.Top + ActualHeight * 2 / 3) > 0))
                        {
                            _mTranslation.Y += e.DeltaManipulation.Translation.Y;
                        }
                    }

                }
                // Each inertial delta is applied at one eighth of its size, reversed on the axes
                // flagged as past the edge, which makes the zone bounce back softly.
                if (_isComingBack && e.IsInertial)
                {
                    if (_isLeftRight)
                    {
                        _mTranslation.X -= e.DeltaManipulation.Translation.X / 8;
                    }
                    else
                    {
                        _mTranslation.X += e.DeltaManipulation.Translation.X / 8;
                    }
                    if (_isUpDown)
                    {
                        _mTranslation.Y -= e.DeltaManipulation.Translation.Y / 8;
                    }
                    else
                    {
                        _mTranslation.Y += e.DeltaManipulation.Translation.Y / 8;
                    }
                }

                // Apply translation to viewModel
                ViewModel.ScreenPos.CurrentPoint = new Point(ViewModel.ScreenPos.InitPoint.X + _mTranslation.X,
                                                             ViewModel.ScreenPos.InitPoint.Y + _mTranslation.Y);
            }
            e.Handled = true;
        }

        private void ManipulationBtn_OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // The direction flags are left as they are; only the coming-back state, the edge
            // vector and the mode are cleared.
            _isComingBack = false;
            _pastEdgeVector.X = _pastEdgeVector.Y = 0;
            e.Handled = true;
            _manipulatedId = 0;
        }

        private void ManipulationBtn_OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            ViewModel.OnManipulationStarting();

            // Deltas are measured in the main container's coordinates, which do not move with this
            // control's _mTranslation. ElementPastBoundary tests against the same container.
            e.ManipulationContainer = App.MainContainer;
            e.Handled = true;
            _manipulatedId = 0;

        }

        private void ManipulationBtn_OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            // A tap is cancelled: WPF then replays the touch as a click, which runs the
            // MouseBinding of the button under the finger (the sheet's tabs, lists and buttons).
            if (_manipulatedId == 0)
            {
                e.Cancel();
                return;
            }
            // The deceleration is in device-independent units per millisecond squared. Mode 0
            // never reaches this line because it returns above.
            e.TranslationBehavior = new InertiaTranslationBehavior() { DesiredDeceleration = 0.005 };
            e.Handled = true;
        }
    }
}

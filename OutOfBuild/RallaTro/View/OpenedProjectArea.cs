/*
 * A touch-driven project panel whose image can be panned and zoomed, and which can itself be
 * dragged around App.MainContainer. OnOpen puts one shared translate-then-scale group on the image
 * and its POI canvas, and a separate translation on the control itself. It then routes AreaSheet's
 * manipulation events to the handlers below. Each gesture begins in ManipulationStarting, which
 * clears the mode; the first delta picks a mode that later deltas keep until ManipulationCompleted
 * clears it again. Dispose, the Unloaded handler and the finalizer all end in Free, which unhooks
 * the events and empties the visual tree.
 */
namespace RallaTro.View
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public partial class OpenedProjectArea : UserControl, IDisposable
    {
        #region fields

        private TranslateTransform _translate;
        private ScaleTransform _scale;
        private TransformGroup _transformGroup;

        /// <summary>
        /// Gesture mode: 0 while undecided, 1 scrolls the info sheet, 2 scrolls the POI list, 3
        /// moves the whole control.
        /// </summary>
        private int _manipulatedId;
        private bool _isUpDown;
        /// <summary>
        /// Set once an inertial delta finds the control past the container boundary; from then on
        /// inertia is slowed and, on flagged axes, reversed.
        /// </summary>
        private bool _isComingBack;
        private Vector _pastEdgeVector;
        private bool _isLeftRight;
        /// <summary>
        /// Moves the whole control inside App.MainContainer, apart from _translate, which pans the
        /// image inside the control.
        /// </summary>
        private TranslateTransform _mTranslation;

        #endregion

        /// <summary>
        /// Reads null when DataContext is unset or holds another type, so the handlers check it
        /// before use.
        /// </summary>
        public RallaTro.ViewModel.ProjectAreaViewModel ViewModel
        {
            get { return DataContext as RallaTro.ViewModel.ProjectAreaViewModel; }
            set { DataContext = value; }
        }

        #region constructors && destructors

        public OpenedProjectArea()
        {
            _translate = new TranslateTransform();
            _scale = new ScaleTransform();
            _transformGroup = new TransformGroup();
            _mTranslation = new TranslateTransform();
            // InitializeComponent is queued rather than called, so Image, AreaSheet and the other
            // named parts stay null until the dispatcher runs it.
            Dispatcher.InvokeAsync(InitializeComponent);
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        public void OnOpen(object sender, EventArgs e)
        {
            // Queued after InitializeComponent, so the named parts exist by the time this body
            // runs.
            Dispatcher.InvokeAsync((() =>
            {
                // Translate is added before scale, so pan offsets are multiplied by the zoom;
                // OnManipulationDelta multiplies its clamps by ScaleX and ScaleY for that reason.
                _transformGroup.Children.Add(_translate);
                _transformGroup.Children.Add(_scale);
                Image.RenderTransform = _transformGroup;
                Image.RenderTransformOrigin = new Point(0.5, 0.5);
                // The POI canvas shares the image's group, so markers stay aligned with the image
                // while it is panned or zoomed.
                CanvasPoi.RenderTransform = _transformGroup;
                CanvasPoi.RenderTransformOrigin = new Point(0.5, 0.5);
                TransformGroup mTransformGroup = new TransformGroup();
                mTransformGroup.Children.Add(_mTranslation);
                this.RenderTransform = mTransformGroup;
                this.RenderTransformOrigin = new Point(0.5, 0.5);
                this.Unloaded += OnUnloaded;
                AreaSheet.ManipulationInertiaStarting += ManipulationBtn_OnManipulationInertiaStarting;
                AreaSheet.ManipulationStarting += ManipulationBtn_OnManipulationStarting;
                AreaSheet.ManipulationCompleted += ManipulationBtn_OnManipulationCompleted;
                AreaSheet.ManipulationDelta += ManipulationBtn_OnManipulationDelta;
            }));
        }

        /// <summary>
        /// Uses AreaSheet, so it only works once the queued InitializeComponent has run.
        /// </summary>
        public void BindToViewModel(RallaTro.ViewModel.ProjectAreaViewModel viewModel)
        {
            ViewModel = viewModel;
            AreaSheet.DataContext = ViewModel.AssociatedSheet;
        }

        #region Dispose

        /// <summary>
        /// Drops the transforms first, then strips events, content and children from the named
        /// parts so they can be released.
        /// </summary>
        private void Free()
        {

            Unloaded -= OnUnloaded;
            if (_transformGroup != null)
            {
                _transformGroup.Children.Clear();
            }
            _transformGroup = null;

            _scale = null;
            _translate = null;
            _mTranslation = null;

            // UI teardown runs only on the dispatcher thread; the finalizer calls Free only there.
            if (Dispatcher.CheckAccess())
            {
                // Called from the dispatcher thread, Invoke runs this teardown synchronously
                // before Free returns.
                Dispatcher.Invoke(() =>
                 {
                     if (RenderTransform is TransformGroup)
                     {
                         ((TransformGroup)RenderTransform).Children.Clear();
                     }
                     RenderTransform = null;
                     CanvasPoi.RenderTransform = null;


                     if (AreaSheet != null)
                     {
                         AreaSheet.ManipulationInertiaStarting -= ManipulationBtn_OnManipulationInertiaStarting;
                         AreaSheet.ManipulationStarting -= ManipulationBtn_OnManipulationStarting;
                         AreaSheet.ManipulationCompleted -= ManipulationBtn_OnManipulationCompleted;
                         AreaSheet.ManipulationDelta -= ManipulationBtn_OnManipulationDelta;

                         MainLayout.Children.Remove(AreaSheet);
                         // The sheet is removed from the layout before it is disposed.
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
                         if (Image.Source is BitmapImage)
                         {
                             var image = Image.Source as BitmapImage;

                             if (image.StreamSource != null)
                             {
                                 // The stream is closed before the source is dropped, so the
                                 // bitmap's backing stream is released along with the control.
                                 image.StreamSource.Dispose();
                             }
                         }
                         Image.Source = null;
                     }
                     Image = null;

                     CanvasPoi.Children.Remove(ItemsControl);
                     ImageGrid.Children.Remove(CanvasPoi);
                     if (ItemsControl != null)
                     {
                         ItemsControl.RenderTransform = null;
                         // ItemsSource is cleared first, because Items.Clear throws while an
                         // ItemsSource is in use.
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
        }

        public void Dispose()
        {
            Free();
        }

        ~OpenedProjectArea()
        {
            // Off the dispatcher thread the finalizer does nothing, because Free touches UI
            // elements.
            if (Dispatcher.CheckAccess()) Free();
        }

        #endregion

        #endregion

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Pan is clamped per axis; with ActualWidth 1000 and ScaleX 1.5 the limit is (1500 -
            // 380) / 2 = 560, so X may grow only while |X + dx| stays under about 373.
            if (Math.Abs(_translate.X + e.DeltaManipulation.Translation.X) * _scale.ScaleX <
                (Image.ActualWidth * _scale.ScaleX - 380) / 2)
            {
                _translate.X += e.DeltaManipulation.Translation.X;
            }
            if (Math.Abs(_translate.Y + e.DeltaManipulation.Translation.Y) * _scale.ScaleY <
                (Image.ActualHeight * _scale.ScaleY - 380) / 2)
            {
                _translate.Y += e.DeltaManipulation.Translation.Y;
            }
            // The zoom is applied only if the new scale on either axis lands in 1.01 to 2.0; for
            // example, 1.8 times 1.2 gives 2.16 on both axes and is rejected.
            if ((1.01 <= _scale.ScaleX * e.DeltaManipulation.Scale.X && _scale.ScaleX * e.DeltaManipulation.Scale.X <= 2.0) ||
                (1.01 <= _scale.ScaleY * e.DeltaManipulation.Scale.Y && _scale.ScaleY * e.DeltaManipulation.Scale.Y <= 2.0))
            {
                if (e.DeltaManipulation.Scale.X < 1 || e.DeltaManipulation.Scale.Y < 1)
                {
                    // When shrinking, the pan is cut by the square of the factor, so a factor of
                    // 0.9 turns X = 100 into 81 and draws the image back toward the centre.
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
            // Both lookups may return null; the later branches test them before use.
            var infoSheetScreen = Core.Helpers.Ui.GetChildOfType<InfoSheetScreen>(AreaSheet.SheetImg);
            var cirSheetScreen = Core.Helpers.Ui.GetChildOfType<SheetScreen>(AreaSheet.SheetImg);


            if (ViewModel == null)
                return;
            if (ViewModel.ProjectAreaState != Model.EProjectAreaState.Open)
                return;

            // Only the first delta of a gesture picks the mode; later deltas reuse it until
            // Completed or Starting resets it to 0.
            if (_manipulatedId == 0)
            {
                // Walks three visual parents up from the touched element to find a POI list
                // button.
                var poiListBtn = VisualTreeHelper.GetParent(
                    VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(
                        ((FrameworkElement)e.OriginalSource)))) as UiElements.Button.PoiListBtn;
                if (infoSheetScreen != null &&
                    Equals(e.OriginalSource, infoSheetScreen.ScrollViewer) &&
                    Math.Abs(e.DeltaManipulation.Translation.Y) > Math.Abs(e.DeltaManipulation.Translation.X))
                {
                    _manipulatedId = 1;
                }
                else if (cirSheetScreen != null && poiListBtn != null &&
                    Math.Abs(e.DeltaManipulation.Translation.Y) > Math.Abs(e.DeltaManipulation.Translation.X))
                {
                    // A vertical move of 0.1 or less leaves the mode at 0, so the choice is made
                    // again on the next delta.
                    if (Math.Abs(e.DeltaManipulation.Translation.Y) > 0.1)
                    {
                        poiListBtn.ViewModel.IsManipulated = true;
                        _manipulatedId = 2;
                    }
                }
                else
                {
                    _manipulatedId = 3;
                }
            }
            if (_manipulatedId == 1 && infoSheetScreen != null)
            {
                infoSheetScreen.OnInfoScroll(e.DeltaManipulation.Translation.Y);
            }

            if (_manipulatedId == 2 && cirSheetScreen != null)
            {
                cirSheetScreen.OnInfoScroll(e.DeltaManipulation.Translation.Y);
            }

            if (_manipulatedId == 3)
            {
                // On inertial deltas ElementPastBoundary reports the overshoot through
                // _pastEdgeVector.
                if (e.IsInertial && Core.Helpers.Ui.ElementPastBoundary(this, App.MainContainer, out _pastEdgeVector))
                {
                    if (_isComingBack)
                    {
                        // The axis flags change only on a later boundary hit; otherwise they keep
                        // their earlier values, which Completed does not clear.
                        _isLeftRight = Math.Abs(_pastEdgeVector.X) > 0;
                        _isUpDown = Math.Abs(_pastEdgeVector.Y) > 0;
                    }

                    _isComingBack = true;
                }
                if (!_isComingBack)
                {
                    var parent = App.MainContainer;
                    if (parent != null && IsDescendantOf(parent))
                    {
                        var rect =
                            this.TransformToAncestor(parent).TransformBounds(
                                new Rect(0, 0, ActualWidth, ActualHeight));
                        // With parent width 1920 and control width 600, X moves freely while Right
                        // < 2220 and Left > -400; beyond either limit, only moves back inward are
                        // taken.
                        if ((rect.Right - ActualWidth / 2 >= parent.ActualWidth && e.DeltaManipulation.Translation.X < 0) ||
                            (rect.Left + ActualWidth * 2 / 3 <= 0 && e.DeltaManipulation.Translation.X > 0) ||
                            (rect.Right - ActualWidth / 2 < parent.ActualWidth && rect.Left + ActualWidth * 2 / 3 > 0))
                        {
                            _mTranslation.X += e.DeltaManipulation.Translation.X;
                        }
                        if ((rect.Bottom - ActualHeight / 2 >= parent.ActualHeight && e.DeltaManipulation.Translation.Y < 0) ||
                            (rect.Top + ActualHeight * 2 / 3 <= 0 && e.DeltaManipulation.Translation.Y > 0) ||
                            (rect.Bottom - ActualHeight / 2 < parent.ActualHeight && rect.Top + ActualHeight * 2 / 3 > 0))
                        {
                            _mTranslation.Y += e.DeltaManipulation.Translation.Y;
                        }
                    }
                }

                // Once coming back, each inertial step moves an eighth as far, reversed on flagged
                // axes.
                if (_isComingBack && e.IsInertial)
                {
                    if (_isLeftRight)
                    {
                        _mTranslation.X -= e.DeltaManipulation.Translation.X / 8.0;
                    }
                    else
                    {
                        _mTranslation.X += e.DeltaManipulation.Translation.X / 8.0;
                    }
                    if (_isUpDown)
                    {
                        _mTranslation.Y -= e.DeltaManipulation.Translation.Y / 8.0;
                    }
                    else
                    {
                        _mTranslation.Y += e.DeltaManipulation.Translation.Y / 8.0;
                    }
                }

                // With InitPoint (100, 200) and _mTranslation (30, -10) this yields (788, 440).
                ViewModel.ScreenPos.CurrentPoint = new Point(
                    ViewModel.ScreenPos.InitPoint.X + _mTranslation.X + 408 + 250,
                    ViewModel.ScreenPos.InitPoint.Y + _mTranslation.Y + 250);
            }

            e.Handled = true;
        }

        private void ManipulationBtn_OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            _isComingBack = false;
            // Resets the overshoot state so the next gesture starts free to move.
            _pastEdgeVector.X = _pastEdgeVector.Y = 0;
            e.Handled = true;
            _manipulatedId = 0;
        }

        private void ManipulationBtn_OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            ViewModel.OnManipulationStarting();
            // Delta values are measured against App.MainContainer, the same element the bounds
            // checks use.
            e.ManipulationContainer = App.MainContainer;
            e.Handled = true;
            _manipulatedId = 0;
        }

        private void ManipulationBtn_OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            e.TranslationBehavior = new InertiaTranslationBehavior { DesiredDeceleration = 0.005 };
            e.Handled = true;
        }
    }
}

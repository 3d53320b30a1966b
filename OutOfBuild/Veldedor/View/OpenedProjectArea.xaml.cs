/*
 * Hosts an opened project area whose image and point-of-interest canvas pan and zoom together, and
 * which the user can drag around the main container by touch. XAML loading and the transform and
 * manipulation wiring are both queued on the dispatcher, so named elements exist only once those
 * queued calls have run. Manipulation events on the sheet share one gesture state. Starting resets
 * it, the first delta decides whether the gesture scrolls a sheet or moves the whole area, and
 * Completed clears it for the next gesture. Dispose takes apart the visual tree only when called
 * on the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Veldedor.Core;
using Veldedor.Core.Helpers;
using Veldedor.Model;
using Veldedor.View.UiElements.Button;
using Veldedor.ViewModel;
using Point = System.Windows.Point;

namespace Veldedor.View
{
    /// <summary>
    /// Interaction logic for OpenedProjectArea.xaml
    /// </summary>
    public partial class OpenedProjectArea : IDisposable
    {
        /// <summary>
        /// Gesture mode for the current manipulation: 0 means not yet decided, 1 scrolls the info
        /// sheet, 2 scrolls the sheet screen from a point-of-interest list, and 3 moves the whole
        /// area.
        /// </summary>
        private int _manipulatedId;

        public OpenedProjectArea()
        {
            // Loading the XAML is queued, so Image, AreaSheet and the other named elements stay
            // null until this call runs. OnOpen queues its work at the same default priority, so
            // that work runs after this.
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
                // The translate is added before the scale, so the offset is applied first and then
                // scaled about the centre. The pan limits below multiply the offset by the scale
                // for this reason.
                _transformGroup.Children.Add(_translate);
                _transformGroup.Children.Add(_scale);
                Image.RenderTransform = _transformGroup;
                Image.RenderTransformOrigin = new Point(0.5, 0.5);

                // CanvasPoi shares the image's transform group, so its markers keep their place on
                // the image under pan and zoom.
                CanvasPoi.RenderTransform = _transformGroup;
                CanvasPoi.RenderTransformOrigin = new Point(0.5, 0.5);

                var dGroup = new TransformGroup();
                dGroup.Children.Add(_mTranslation);

                // The area's own transform holds only _mTranslation, which moves the whole area
                // inside the container, apart from the image's pan and zoom.
                RenderTransform = dGroup;
                RenderTransformOrigin = new Point(0.5, 0.5);

                Unloaded += OnUnloaded;
                AreaSheet.ManipulationInertiaStarting += ManipulationBtn_OnManipulationInertiaStarting;
                AreaSheet.ManipulationStarting += ManipulationBtn_OnManipulationStarting;
                AreaSheet.ManipulationCompleted += ManipulationBtn_OnManipulationCompleted;
                AreaSheet.ManipulationDelta += ManipulationBtn_OnManipulationDelta;
            });
        }

        public void BindToViewModel(ProjectAreaViewModel viewModel)
        {
            DataContext = viewModel;
            // The ViewModel getter reads the DataContext set on the line above, so these two
            // assignments must stay in this order.
            AreaSheet.DataContext = ViewModel.AssociatedSheet;
        }

        public void Dispose()
        {
            Unloaded -= OnUnloaded;

            _scale = null;
            _translate = null;
            _mTranslation = null;

            // On any other thread, such as the finalizer's, only the Unloaded handler and the
            // three transform fields are released, and the visual tree is left as it is.
            if (Dispatcher.CheckAccess())
            {
                _transformGroup?.Children.Clear();
                _transformGroup = null;

                // CheckAccess has just confirmed the dispatcher thread, so this delegate runs at
                // once, before Dispose returns.
                Dispatcher.Invoke(() =>
                {
                    (RenderTransform as TransformGroup)?.Children.Clear();
                    RenderTransform = null;
                    CanvasPoi.RenderTransform = null;

                    if (AreaSheet != null)
                    {
                        AreaSheet.ManipulationInertiaStarting -= ManipulationBtn_OnManipulationInertiaStarting;
                        AreaSheet.ManipulationStarting -= ManipulationBtn_OnManipulationStarting;
                        AreaSheet.ManipulationCompleted -= ManipulationBtn_OnManipulationCompleted;
                        AreaSheet.ManipulationDelta -= ManipulationBtn_OnManipulationDelta;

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
                        (Image.Source as BitmapImage)?.StreamSource?.Dispose();
                        Image.Source = null;
                    }
                    Image = null;

                    CanvasPoi.Children.Remove(ItemsControl);
                    ImageGrid.Children.Remove(CanvasPoi);

                    if (ItemsControl != null)
                    {
                        ItemsControl.RenderTransform = null;
                        ItemsControl.ItemsSource = null;
                        if (ItemsControl.Items.Count > 0) ItemsControl.Items.Clear();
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

        ~OpenedProjectArea()
        {
            Dispose();
        }

        public ProjectAreaViewModel ViewModel
        {
            // Returns null when the DataContext holds anything other than a ProjectAreaViewModel,
            // which makes the manipulation handlers return early.
            get => DataContext as ProjectAreaViewModel;
            set => DataContext = value;
        }

        #region ManipulationDelta

        private TranslateTransform _translate = new TranslateTransform();
        private ScaleTransform _scale = new ScaleTransform();
        private TransformGroup _transformGroup = new TransformGroup();

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Panning is accepted only while the shifted image still covers the 380-unit clip
            // circle. For a width of 1000 at scale 1.5, the limit is (1500 - 380) / 2 = 560
            // scaled, so |X| must stay under about 373.3. Each delta's translation is added, so a
            // step past the limit is dropped whole, not clamped.
            if (Math.Abs(_translate.X + e.DeltaManipulation.Translation.X) * _scale.ScaleX <
                (Image.ActualWidth * _scale.ScaleX - 380d) / 2d)
            {
                _translate.X += e.DeltaManipulation.Translation.X;
            }

            if (Math.Abs(_translate.Y + e.DeltaManipulation.Translation.Y) * _scale.ScaleY <
                (Image.ActualHeight * _scale.ScaleY - 380d) / 2d)
            {
                _translate.Y += e.DeltaManipulation.Translation.Y;
            }

            // A zoom step is accepted when the resulting scale on either axis falls between 1.01
            // and 2. From 1.9, a factor of 1.1 gives 2.09 on both axes and is rejected.
            if (1.01 <= _scale.ScaleX * e.DeltaManipulation.Scale.X && _scale.ScaleX * e.DeltaManipulation.Scale.X <= 2 ||
                1.01 <= _scale.ScaleY * e.DeltaManipulation.Scale.Y && _scale.ScaleY * e.DeltaManipulation.Scale.Y <= 2)
            {
                // While zooming out, the offset shrinks by the square of the factor so the image
                // moves back toward the centre. At a factor of 0.9, an offset of 100 becomes 81.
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

        private TranslateTransform _mTranslation = new TranslateTransform();
        private Vector _pastEdgeVector;
        private bool _isComingBack;
        private bool _isLeftRight;
        private bool _isUpDown;

        private void ManipulationBtn_OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Both lookups run on every delta, before the view model checks. Either one may be
            // null when that screen is not currently shown.
            var infoSheet = Ui.GetChildOfType<InfoSheetScreen>(AreaSheet.SheetImg);
            var sheetScreen = Ui.GetChildOfType<SheetScreen>(AreaSheet.SheetImg);

            if (ViewModel == null) return;
            if (ViewModel.ProjectAreaState != EProjectAreaState.Open) return;

            if (_manipulatedId == 0)
            {
                // This walks a fixed parent chain (element, ContentPresenter, ItemsControl,
                // PoiListBtn). If any step has another type, poiListBtn is null and the gesture falls
                // through to moving the area.
                var poiListBtn = (((e.OriginalSource as FrameworkElement)?.Parent as ContentPresenter)?.Parent as ItemsControl)?.Parent as PoiListBtn;
                if (infoSheet != null && Equals(e.OriginalSource, infoSheet.ScrollViewer))
                {
                    // A mostly vertical first delta on the info sheet's scroll viewer scrolls it,
                    // and a mostly horizontal one moves the area.
                    if (Math.Abs(e.DeltaManipulation.Translation.Y) > Math.Abs(e.DeltaManipulation.Translation.X))
                    {
                        _manipulatedId = 1;
                    }
                    else
                    {
                        _manipulatedId = 3;
                    }
                }
                else if (sheetScreen != null && poiListBtn != null)
                {
                    if (Math.Abs(e.DeltaManipulation.Translation.Y) > Math.Abs(e.DeltaManipulation.Translation.X))
                    {
                        // A vertical move of 0.1 or less leaves the mode at 0, so the choice is
                        // made again on the next delta.
                        if (Math.Abs(e.DeltaManipulation.Translation.Y) > 0.1)
                        {
                            // The list button's view model is flagged as being manipulated. This
                            // handler does not clear the flag.
                            poiListBtn.ViewModel.IsManipulated = true;
                            _manipulatedId = 2;
                        }
                    }
                    else
                    {
                        _manipulatedId = 3;
                    }
                }
                else
                {
                    _manipulatedId = 3;
                }
            }

            if (_manipulatedId == 1 && infoSheet != null)
            {
                infoSheet.OnInfoScroll(e.DeltaManipulation.Translation.Y);
            }

            if (_manipulatedId == 2 && sheetScreen != null)
            {
                sheetScreen.OnInfoScroll(e.DeltaManipulation.Translation.Y);
            }

            if (_manipulatedId == 3)
            {
                // During inertia, once the area is reported past the container's edge, the gesture
                // switches to coming back. The axis flags are set from the edge vector only on the
                // second and later reports. On the first report they keep their earlier values,
                // and Completed does not reset them.
                if (e.IsInertial && Ui.ElementPastBoundary(this, App.MainContainer, out _pastEdgeVector))
                {
                    if (_isComingBack)
                    {
                        _isLeftRight = Math.Abs(_pastEdgeVector.X) > 0.0;
                        _isUpDown = Math.Abs(_pastEdgeVector.Y) > 0.0;
                    }
                    _isComingBack = true;
                }

                if (!_isComingBack)
                {
                    var container = App.MainContainer;
                    if (container != null && IsDescendantOf(container))
                    {
                        var transformToAncestor = this.TransformToAncestor(container);
                        var rectangle = transformToAncestor.TransformBounds(new Rect(0, 0, ActualWidth, ActualHeight));
                        // Horizontal movement is free while the area stays in a band. Its right
                        // edge may go at most half its width past the container, and its left edge
                        // at most two thirds of its width before it. Beyond the band, only moves
                        // back toward the container are accepted. With a container of 1920 and an
                        // area of 600, the right edge may reach 2220 and the left edge -400.
                        if (rectangle.Right - ActualWidth / 2d >= container.ActualWidth && e.DeltaManipulation.Translation.X < 0 ||
                            rectangle.Left + ActualWidth * 2 / 3d <= 0 && e.DeltaManipulation.Translation.X > 0 ||
                            rectangle.Right - ActualWidth / 2d < container.ActualWidth && rectangle.Left + ActualWidth * 2 / 3d > 0)
                        {
                            _mTranslation.X += e.DeltaManipulation.Translation.X;
                        }

                        // The vertical check uses the same band as the horizontal one, with half
                        // the height below the container and two thirds of it above.
                        if (rectangle.Bottom - ActualHeight / 2d >= container.ActualHeight && e.DeltaManipulation.Translation.Y < 0 ||
                            rectangle.Top + ActualHeight * 2 / 3d <= 0 && e.DeltaManipulation.Translation.Y > 0 ||
                            rectangle.Bottom - ActualHeight / 2d < container.ActualHeight && rectangle.Top + ActualHeight * 2 / 3d > 0)
                        {
                            _mTranslation.Y += e.DeltaManipulation.Translation.Y;
                        }
                    }
                }

                // While coming back, each inertial delta is applied at one eighth of its size. The
                // sign is reversed on any axis flagged as past the edge, so the remaining momentum
                // carries the area back.
                if (_isComingBack && e.IsInertial)
                {
                    if (_isLeftRight)
                    {
                        _mTranslation.X -= e.DeltaManipulation.Translation.X / 8d;
                    }
                    else
                    {
                        _mTranslation.X += e.DeltaManipulation.Translation.X / 8d;
                    }

                    if (_isUpDown)
                    {
                        _mTranslation.Y -= e.DeltaManipulation.Translation.Y / 8d;
                    }
                    else
                    {
                        _mTranslation.Y += e.DeltaManipulation.Translation.Y / 8d;
                    }
                }

                // _mTranslation is never reset in this class, so the screen position is the
                // initial point plus the total offset from every gesture so far.
                ViewModel.ScreenPos.CurrentPoint = new Point(
                    ViewModel.ScreenPos.InitPoint.X + _mTranslation.X, ViewModel.ScreenPos.InitPoint.Y + _mTranslation.Y);
            }
            e.Handled = true;
        }

        private void ManipulationBtn_OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Clears the bounce state and the gesture mode, so the next gesture starts undecided
            // and not coming back.
            _isComingBack = false;
            _pastEdgeVector.X = _pastEdgeVector.Y = 0;
            e.Handled = true;

            _manipulatedId = 0;
        }

        #region ManipulationStarting

        private void ManipulationBtn_OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            ViewModel.OnManipulationStarting();
            // Setting the container to the main container makes every delta and the boundary
            // checks use the container's coordinates.
            e.ManipulationContainer = App.MainContainer;
            e.Handled = true;

            _manipulatedId = 0;
        }

        #endregion

        private void ManipulationBtn_OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            // WPF measures this deceleration in device-independent units per millisecond squared.
            // A small value such as 0.005 lets a flick glide a long way, which is what lets
            // inertia carry the area past the edge.
            e.TranslationBehavior = new InertiaTranslationBehavior
            {
                DesiredDeceleration = 0.005
            };

            e.Handled = true;
        }

        #endregion

    }
}

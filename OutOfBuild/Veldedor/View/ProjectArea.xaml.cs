/*
 * Opens and resets a project tile in response to the view model's TouchEvent and ResetEvent. On
 * touch it blocks taps on the tile, adds a hidden OpenedProjectArea to MainLayout and, after a 300
 * ms wait, runs that panel's OnOpen away from the UI thread. Back on the dispatcher it pulls the
 * tile inside App.MainContainer if it overflows, fades the panel in and binds it to the view
 * model. Reset reverses this: it fades out and removes the panel when called on the UI thread,
 * animates the offset back to zero and turns taps on again. Both paths write the tile's new
 * position to ViewModel.ScreenPos.CurrentPoint, and the handlers are attached on Loaded and
 * detached on Unloaded through Release.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Veldedor.Core.Helpers;
using Veldedor.ViewModel;


namespace Veldedor.View
{
    public partial class ProjectArea : UserControl
    {
        /// <summary>
        /// Cast from DataContext on every read, so it is null until a ProjectAreaViewModel is set
        /// as DataContext.
        /// </summary>
        public ProjectAreaViewModel ViewModel => DataContext as ProjectAreaViewModel;

        /// <summary>
        /// Reset returns _translate and _scale to identity, which is zero offset and scale 1.
        /// </summary>
        private readonly TranslateTransform _translate = new TranslateTransform();
        private readonly ScaleTransform _scale = new ScaleTransform();
        private readonly TransformGroup _transformGroup = new TransformGroup();


        /// <summary>
        /// Holds the tile's on-screen offset and is the only child of RenderTransform, so the
        /// storyboard paths in AnimateTranslation reach it as Children[0]. Its X and Y are set to
        /// the target offset before each animation starts.
        /// </summary>
        private readonly TranslateTransform _mTranslation = new TranslateTransform();

        public ProjectArea()
        {
            InitializeComponent();
            _transformGroup.Children.Add(_translate);
            _transformGroup.Children.Add(_scale);
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            RenderTransform = new TransformGroup { Children = { _mTranslation } };
            RenderTransformOrigin = new Point(0.5, 0.5);            
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Skipped in the designer, so no handlers are attached there.
            if(!DesignerProperties.GetIsInDesignMode(this))
            {
                ViewModel.ResetEvent += Reset;
                ViewModel.TouchEvent += OnOpen;
            }
        }

        // Undoes OnLoaded, so a control loaded again holds one subscription of each handler.
        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (ViewModel != null) Release();
        }

        private void OnOpen(object sender, EventArgs e)
        {
            // Taps on the tile stay blocked while the panel is open; Reset turns them back on.
            HitTestZone.IsHitTestVisible = false;
            HitTestTitle.IsHitTestVisible = false;

            var openedProjectArea = new OpenedProjectArea {Opacity = 0};
            // Added at zero opacity so it stays hidden until the fade-in below.
            Application.Current.Dispatcher.Invoke(new Action(() => MainLayout.Children.Add(openedProjectArea)));

            // The wait and the task below run off the UI thread, so every step that touches the UI
            // goes back through the dispatcher.
            Task.Delay(300).ContinueWith(a=>
            {
                var t = new Task(new Action(() =>
                {
                    // Runs the panel's own OnOpen with null arguments before the tile is moved.
                    openedProjectArea.OnOpen(null, null);
                }));
                t.ContinueWith(taskCompleted =>
                {
                    Dispatcher.InvokeAsync(() =>
                    {
                        Vector translate = new Vector();
                        // When the helper reports the tile past App.MainContainer's bounds, it
                        // fills translate and the offset is pulled back by that vector. For
                        // example, offset (0,0) with overflow (40,-10) becomes (-40,10).
                        if (Ui.ElementPastBoundaryNoTolerance(this, App.MainContainer, ref translate))
                        {
                            // Copies the old offset before _mTranslation changes, so the animation
                            // starts from it.
                            var translateMenu = new TranslateTransform { X = _mTranslation.X, Y = _mTranslation.Y};
                            _mTranslation.X -= translate.X;
                            _mTranslation.Y -= translate.Y;       
                            AnimateTranslation(translateMenu, _mTranslation, 0.3, new QuarticEase { EasingMode = EasingMode.EaseInOut });
                            // For example, InitPoint (100,50) and offset (-40,10) give
                            // CurrentPoint (718,310): the offset plus fixed adds of 658 in X and
                            // 250 in Y.
                            ViewModel.ScreenPos.CurrentPoint = new Point(ViewModel.ScreenPos.InitPoint.X + _mTranslation.X + 408 + 250, ViewModel.ScreenPos.InitPoint.Y + _mTranslation.Y + 250);
                        }

                        // Fades in over 0.2 s after a 200 ms start delay.
                        AnimateOpacity(openedProjectArea, 0, 1, 0.2, new QuarticEase { EasingMode = EasingMode.EaseInOut },
                            new TimeSpan(0, 0, 0, 0, 200));

                        openedProjectArea.BindToViewModel(ViewModel);
                    });
                    
                });

                t.Start();
            });
        }

        public void Reset(object sender, EventArgs eventArgs){

            Width = 0;
            Height = 0;

            // Captured before the offset is zeroed, so the tile slides from where it was back to
            // the origin over 1 s.
            var translateFrom = new TranslateTransform { X = _mTranslation.X, Y = _mTranslation.Y};
            _mTranslation.X = _mTranslation.Y = 0;

            //reset the opened project area control, if some
            if (Dispatcher.CheckAccess())
                Dispatcher.Invoke(new Action(() =>
                {
                    // Reached only when Reset runs on the control's own UI thread; the first
                    // OpenedProjectArea found in MainLayout is the one faded and removed.
                    OpenedProjectArea openedProjectArea = null;
                    foreach (var cc in MainLayout.Children)
                    {
                        var op = cc as OpenedProjectArea;
                        if (op == null) continue;
                        openedProjectArea = op;
                        break;
                    }

                    if (openedProjectArea == null) return;
                    // Removed when the 0.2 s fade ends, so the fade is seen.
                    AnimateOpacity(openedProjectArea, 1, 0, 0.2, new QuarticEase {EasingMode = EasingMode.EaseInOut},
                        new TimeSpan(), () => MainLayout.Children.Remove(openedProjectArea));
                }));

            AnimateTranslation(translateFrom, _mTranslation, 1, new QuarticEase {EasingMode = EasingMode.EaseInOut});

            _translate.X = _translate.Y = 0;
            _scale.ScaleX = _scale.ScaleY = 1;

            // The offset is zero by now, so CurrentPoint becomes InitPoint plus (658, 250).
            ViewModel.ScreenPos.CurrentPoint = new Point(ViewModel.ScreenPos.InitPoint.X + _mTranslation.X + 408 + 250, ViewModel.ScreenPos.InitPoint.Y + _mTranslation.Y + 250);
            Panel.SetZIndex(this, 0);

            // Undoes the tap block set in OnOpen.
            HitTestZone.IsHitTestVisible = true;
            HitTestTitle.IsHitTestVisible = true;
        }

        /// <summary>
        /// beginTime delays the start; the completion handler writes the end value as the local
        /// Opacity so it stays after the storyboard stops, then runs completed if given.
        /// </summary>
        private void AnimateOpacity(FrameworkElement target, double from, double to, double duration, QuarticEase quarticEase, TimeSpan beginTime, Action completed = null)
        {
            var changeOpac = new DoubleAnimation(from, to, TimeSpan.FromSeconds(duration), FillBehavior.HoldEnd) { EasingFunction = quarticEase, BeginTime = beginTime};

            var sb = new Storyboard();
            Storyboard.SetTarget(changeOpac, target);
            Storyboard.SetTargetProperty(changeOpac, new PropertyPath("(UIElement.Opacity)"));
            sb.Children.Add(changeOpac);

            sb.Completed += (a, b) =>
            {
                Dispatcher.InvokeAsync(() =>
                {
                    if (sb.Children != null)
                    {
                        sb.Children.Remove(changeOpac);
                        sb.Stop();
                    }
                    sb = null;
                    target.Opacity = to;
                    completed?.Invoke();
                });
            };
            
            sb.Begin();
        }

        private void AnimateTranslation(TranslateTransform from, TranslateTransform to,
           double duration, QuarticEase quarticEase)
        {

            // Both axes share one duration and one easing instance, so X and Y move in step.
            var translateBackX = new DoubleAnimation(from.X, to.X, TimeSpan.FromSeconds(duration), FillBehavior.HoldEnd);
            var translateBackY = new DoubleAnimation(from.Y, to.Y, TimeSpan.FromSeconds(duration), FillBehavior.HoldEnd);

            translateBackX.EasingFunction = translateBackY.EasingFunction = quarticEase;

            var sb = new Storyboard();

            // Index 0 is _mTranslation, the only child the constructor gives RenderTransform.
            Storyboard.SetTarget(translateBackX, this);
            Storyboard.SetTargetProperty(translateBackX,
                new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(TranslateTransform.X)"));
            sb.Children.Add(translateBackX);

            Storyboard.SetTarget(translateBackY, this);
            Storyboard.SetTargetProperty(translateBackY,
                new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(TranslateTransform.Y)"));
            sb.Children.Add(translateBackY);

            // Callers set the target's X and Y before Begin, so stopping the storyboard drops the
            // held animated value and leaves that same local value, with no visible jump.
            sb.Completed += (a, b) =>
            {
                Dispatcher.InvokeAsync(new Action(() =>
                {
                    if (sb.Children != null)
                    {
                        sb.Children.Remove(translateBackX);
                        sb.Children.Remove(translateBackY);
                    }
                        
                    sb.Stop();
                    sb = null;
                }));
            };

            sb.Begin();
        }


        public void Release()
        {
            // Needs a non-null ViewModel, which OnUnloaded checks before calling.
            ViewModel.ResetEvent -= Reset;
            ViewModel.TouchEvent -= OnOpen;
        }
    }
}

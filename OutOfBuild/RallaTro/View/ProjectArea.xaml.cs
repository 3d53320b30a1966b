/*
 * Drives a project zone's open and reset visuals from its view model's TouchEvent and ResetEvent,
 * which are subscribed on Loaded and removed by Release. Opening adds a hidden OpenedProjectArea
 * to MainLayout and waits 300 ms. It then runs that child's OnOpen on a task and, back on the UI
 * thread, pulls the zone inside App.MainContainer, fades the child in and binds it. Reset fades
 * out and removes the child, glides the zone back to zero offset and restores hit testing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

using RallaTro.ViewModel;

namespace RallaTro.View
{
    public partial class ProjectArea
    {
        /// <summary>
        /// Null when DataContext is missing or of another type; Reset and the OnOpen callback use
        /// it without a check.
        /// </summary>
        public ProjectAreaViewModel ViewModel => DataContext as ProjectAreaViewModel;

        private readonly TranslateTransform _translate = new TranslateTransform();
        private readonly ScaleTransform _scale = new ScaleTransform();
        private readonly TransformGroup _transformGroup = new TransformGroup();
 
        //mouse
        private readonly TranslateTransform _mTranslation = new TranslateTransform();


        public ProjectArea()
        {
            InitializeComponent();


            _transformGroup.Children.Add(_translate);
            _transformGroup.Children.Add(_scale);

            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;

            // _mTranslation must stay first in this group, because AnimateTranslation's property
            // paths address Children[0].
            var mTransformGroup = new TransformGroup {Children = {_mTranslation}};

            RenderTransform = mTransformGroup;
            
            RenderTransformOrigin = new Point(0.5, 0.5);
        }

        /// <summary>
        /// ViewModel comes from DataContext and must already be set at Loaded, or these
        /// subscriptions throw. Release undoes them, on Unloaded too, so a control loaded again
        /// holds one subscription of each.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            ViewModel.ResetEvent += Reset;
            ViewModel.TouchEvent += OnOpen;
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (ViewModel != null) Release();
        }

        private void OnOpen(object sender, EventArgs e)
        {
            // These stay off while the zone is open; Reset turns them back on.
            HitTestZone.IsHitTestVisible = false;
            HitTestTitle.IsHitTestVisible = false;

            var opa = new OpenedProjectArea()
            {
              
                Opacity = 0
            };

            // Invoke blocks until the child is in MainLayout, so it exists before the delayed
            // steps use it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                MainLayout.Children.Add(opa);
            });

            (System.Threading.Tasks.Task.Delay(300)).ContinueWith(task =>
            {
                // The child's OnOpen runs on a pool thread; only after it finishes does the
                // continuation marshal back to the dispatcher.
                System.Threading.Tasks.Task t = new System.Threading.Tasks.Task(() => { opa.OnOpen(null, null); });
                t.ContinueWith(parent =>
                {
                    Dispatcher.InvokeAsync(() =>
                        {
                            Vector delta;

                            // When the zone reaches past App.MainContainer, delta is subtracted
                            // from the offset and the move is animated from the old offset. For
                            // example, offset (0, 0) with delta (30, -10) becomes (-30, 10).
                            if (Core.Helpers.Ui.ElementPastBoundaryNoTolerance(this, App.MainContainer, out delta))
                            {
                                var backTransform = new TranslateTransform
                                {
                                    X = _mTranslation.X,
                                    Y = _mTranslation.Y
                                };

                                _mTranslation.X = _mTranslation.X - delta.X;
                                _mTranslation.Y = _mTranslation.Y- delta.Y;

                                AnimateTranslation(backTransform, _mTranslation, 0.3,
                                    new QuarticEase {EasingMode = EasingMode.EaseInOut});


                                // For example, InitPoint (100, 50) with offset (-30, 10) gives
                                // (100 - 30 + 408 + 250, 50 + 10 + 250) = (728, 310), since 500/2
                                // is integer division.
                                ViewModel.ScreenPos.CurrentPoint = new Point(ViewModel.ScreenPos.InitPoint.X + _mTranslation.X + 408 + 500/2,
                                       ViewModel.ScreenPos.InitPoint.Y + _mTranslation.Y + 500/2);
                            }

                            // The fade waits 200 ms and then runs for 0.2 s.
                            AnimateOpacity(opa, 0, 1, 0.2, new QuarticEase() {EasingMode = EasingMode.EaseInOut}, new TimeSpan(0, 0, 0, 0, 200));

                            Console.WriteLine("PAOnOpen8 " + GC.GetTotalMemory(false));

                            opa.BindToViewModel(ViewModel);
                        }
                    );
                });
                t.Start();

               
            });
            


        }

        public void Reset(object sender, EventArgs eventArgs)
        {
            Width = 0;
            Height = 0;

            var translateBack = new TranslateTransform()
            {
                X = _mTranslation.X,
                Y = _mTranslation.Y,
            };

            // The animation is built from translateBack to this zeroed transform, so the zone glides back to
            // offset zero instead of jumping there.
            _mTranslation.X = _mTranslation.Y = 0;

            // The fade and removal run only when Reset is called on the UI thread; from any other
            // thread this block is skipped.
            if (Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(delegate
                {
                    OpenedProjectArea opa = null;

                    // Only the first OpenedProjectArea found in MainLayout is faded and removed.
                    foreach (var a in MainLayout.Children)
                    {
                        var b = a as OpenedProjectArea;

                        if (b != null)
                        {
                            opa = b;
                            break;
                        }
                    }

                    if (opa != null)
                    {
                        // Removed when the fade ends, so the fade is seen.
                        AnimateOpacity(opa, 1, 0, 0.2, new QuarticEase() { EasingMode = EasingMode.EaseInOut }, completed: () => MainLayout.Children.Remove(opa));
                    }

                });
            }

            // The glide animates _mTranslation itself, whose base value is already zero, so
            // stopping the storyboard at the end leaves it at zero.
            AnimateTranslation(translateBack, _mTranslation, 1, new QuarticEase() { EasingMode = EasingMode.EaseInOut });
            _translate.X = _translate.Y = 0;
            _scale.ScaleX = _scale.ScaleY = 1;

            // The offset is already zero here, so CurrentPoint takes its rest value while the
            // glide is still playing; with InitPoint (100, 50) it is (758, 300).
            ViewModel.ScreenPos.CurrentPoint = new Point(ViewModel.ScreenPos.InitPoint.X + _mTranslation.X + 408 + 500 / 2,
                   ViewModel.ScreenPos.InitPoint.Y + _mTranslation.Y + 500 / 2);

            Panel.SetZIndex(this, 0);

            HitTestZone.IsHitTestVisible = true;
            HitTestTitle.IsHitTestVisible = true;
        }

        /// <summary>
        /// When the storyboard completes, it is stopped on the dispatcher, which drops the held
        /// value. Opacity is then set locally to the end value so the element keeps it, and only
        /// after that does completed run.
        /// </summary>
        private void AnimateOpacity(FrameworkElement target, double @from, double to, double duration, QuarticEase quarticEase, TimeSpan beginTime = default(TimeSpan), Action completed = null)
        {
            var changeOpac = new DoubleAnimation(@from, to,
               TimeSpan.FromSeconds(duration), FillBehavior.HoldEnd)
            {
                EasingFunction = quarticEase,
                BeginTime = beginTime
            };

            var sb = new Storyboard();
            Storyboard.SetTarget(changeOpac, target);
            Storyboard.SetTargetProperty(changeOpac, new PropertyPath("(UIElement.Opacity)"));
            sb.Children.Add(changeOpac);
            sb.Completed += delegate
            {
                Dispatcher.InvokeAsync(delegate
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


        /// <summary>
        /// Both calls pass _mTranslation as to, with its new values already set. HoldEnd keeps the
        /// end value until the completion handler calls Stop, and the base value left after that
        /// matches the end, so nothing jumps.
        /// </summary>
        private void AnimateTranslation(TranslateTransform from, TranslateTransform to, double duration, QuarticEase quarticEase)
        {
            var translateBackX = new DoubleAnimation(from.X, to.X, TimeSpan.FromSeconds(duration), FillBehavior.HoldEnd)
            {
                EasingFunction =  quarticEase
            };

            var translateBackY = new DoubleAnimation(from.Y, to.Y, TimeSpan.FromSeconds(duration), FillBehavior.HoldEnd)
            {
                EasingFunction = quarticEase
            };

            var sb = new Storyboard();
            
            Storyboard.SetTarget(translateBackX, this);
            Storyboard.SetTargetProperty(translateBackX,
                new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(TranslateTransform.X)"));
            sb.Children.Add(translateBackX);

            Storyboard.SetTarget(translateBackY,this);
            Storyboard.SetTargetProperty(translateBackY,
                new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(TranslateTransform.Y)"));
            sb.Children.Add(translateBackY);

            sb.Completed += delegate
            {
                Dispatcher.InvokeAsync(delegate
                {
                    if (sb.Children != null)
                    {
                        sb.Children.Remove(translateBackX);
                        sb.Children.Remove(translateBackY);
                    }

                    sb.Stop();
                    sb = null;
                });
            };

           sb.Begin();
        }


        /// <summary>
        /// ViewModel must be non-null here; OnUnloaded checks this before calling.
        /// </summary>
        public void Release()
        {
            ViewModel.ResetEvent -= Reset;
            ViewModel.TouchEvent -= OnOpen;
        }
    }
}

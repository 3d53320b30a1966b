using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using LoopPanel;
using Veldedor.Model;
using Veldedor.Model.Event;
using Veldedor.ViewModel;

namespace Veldedor.View
{
    public partial class SheetScreen : IDisposable
    {
        /// <summary>
        /// Replaced by a new storyboard on every selector change.
        /// </summary>
        public Storyboard Sb;

        public SheetScreenViewModel ViewModel
        {
            get { return DataContext as SheetScreenViewModel; }
            set { DataContext = value; }
        }

        public SheetScreen()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// This view follows the screen it shows: a tab of the same type keeps the view and changes
        /// only its DataContext, and a closing zone takes it away before Unloaded. The screen that
        /// leaves is unhooked, its slideshow stopped and its slide, if any, ended; the one that
        /// comes is hooked and its photos are put at its selector's index. A new view runs the
        /// slideshow of a screen that is not paused, as choosing its tab does.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldScreen = e.OldValue as SheetScreenViewModel;
            if (oldScreen != null)
            {
                oldScreen.SelectorViewModel.IndexChanged -= OnIndexChanged;
                oldScreen.StopSelector();
                oldScreen.Animating = false;
            }
            var newScreen = e.NewValue as SheetScreenViewModel;
            if (newScreen != null)
            {
                newScreen.SelectorViewModel.IndexChanged += OnIndexChanged;
                Gallery.BeginAnimation(LoopingListBox.OffsetProperty, null);
                Gallery.Offset = newScreen.SelectorViewModel.CurrentIndex;
                if (oldScreen == null && newScreen.ButtonState == EButtonState.Default)
                {
                    newScreen.StartSelector();
                }
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes at once, so the initialisation happens only on the first load.
            Loaded -= OnLoaded;

            // Animation init
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new System.Action(() =>
            {
                ViewModel.ButtonState = ViewModel.ButtonState;
                Gallery.Offset = Gallery.Offset;
            }));
        }

        public void OnInfoScroll(double verticalOffset)
        {
            // Subtracting the delta makes the content follow the finger. WPF clamps the offset to
            // the scrollable range.
            ItemsControl.ScrollToVerticalOffset(ItemsControl.VerticalOffset - verticalOffset);
        }

        /// <summary>
        /// Function executed when selector indexhanged
        /// </summary>
        public void OnIndexChanged(object sender, EventArgs eventArgs)
        {
            // Selector changes that arrive during the 0.8 s transition are dropped, and GoToIndex
            // is not called for them.
            if (ViewModel == null || ViewModel.Animating) return;

            var args = eventArgs as SelectionEventArgs;
            if (args == null) return;
            
            // Offset is the number of steps. Example: Positif false with Offset 2 animates
            // Gallery.Offset from its current value to that value − 2.
            StartTranslation(args.Positif, args.Offset);
            ViewModel.GoToIndex(args.SelectionIndex);
        }
        private void StartTranslation(bool positif, int offset)
        {
            ViewModel.Animating = true;
            var coeff = positif ? 1 : -1;
            coeff *= offset;

            // HoldEnd keeps the animated value in place. The next transition reads that held
            // value, so successive steps add up.
            var offsetAnimation = new DoubleAnimation(Gallery.Offset, Gallery.Offset + coeff, TimeSpan.FromSeconds(0.8),
                FillBehavior.HoldEnd) { BeginTime = TimeSpan.FromSeconds(0) };
            // The title and info button dim during 0–0.2 s and return during 0.6–0.8 s, ending
            // with the carousel move.
            var animationOutTitle = new DoubleAnimation(TextBlock.Opacity, 0.1, TimeSpan.FromSeconds(0.2),
                FillBehavior.HoldEnd) { BeginTime = TimeSpan.FromSeconds(0) }; // 1st title opacity anim
            var animationInTitle = new DoubleAnimation(0.1, 1, TimeSpan.FromSeconds(0.2), FillBehavior.HoldEnd)
            { BeginTime = TimeSpan.FromSeconds(0.6) };  // 2nd title opacity anim

            var animationOutInfoBtn = new DoubleAnimation(TextBlock.Opacity, 0.1, TimeSpan.FromSeconds(0.2),
                FillBehavior.HoldEnd) { BeginTime = TimeSpan.FromSeconds(0) };
            var animationInInfoBtn = new DoubleAnimation(0.1, 1, TimeSpan.FromSeconds(0.2), FillBehavior.HoldEnd)
            { BeginTime = TimeSpan.FromSeconds(0.6) };

            Sb = new Storyboard();

            Storyboard.SetTarget(offsetAnimation, Gallery);
            Storyboard.SetTarget(animationOutTitle, TextBlock);
            Storyboard.SetTarget(animationInTitle, TextBlock);

            Storyboard.SetTarget(animationOutInfoBtn, InfoBtn);
            Storyboard.SetTarget(animationInInfoBtn, InfoBtn);

            Storyboard.SetTargetProperty(offsetAnimation, new PropertyPath("(Offset)"));
            Storyboard.SetTargetProperty(animationOutTitle, new PropertyPath("(Opacity)"));
            Storyboard.SetTargetProperty(animationInTitle, new PropertyPath("(Opacity)"));

            Storyboard.SetTargetProperty(animationOutInfoBtn, new PropertyPath("(Opacity)"));
            Storyboard.SetTargetProperty(animationInInfoBtn, new PropertyPath("(Opacity)"));

            Sb.Children.Add(offsetAnimation);
            Sb.Children.Add(animationOutTitle);
            Sb.Children.Add(animationInTitle);

            Sb.Children.Add(animationOutInfoBtn);
            Sb.Children.Add(animationInInfoBtn);

            // Animating is cleared here, or when the screen leaves this view before the end.
            Sb.Completed += (a, b) =>
            {
                if (ViewModel != null)
                {
                    ViewModel.Animating = false;
                }
            };
            Sb.Begin();
        }

        public void Dispose()
        {
            // Off the UI thread the selector is neither unhooked nor stopped.
            if (Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() =>
                {
                    if (ViewModel != null)
                    {
                        ViewModel.SelectorViewModel.IndexChanged -= OnIndexChanged;
                        ViewModel.StopSelector();
                    }
                    ViewModel = null;
                });
            }
            if (Sb != null)
            {
                Sb.Children.Clear();
            }
            Sb = null; 
            if (PoiList != null)
            {
                PoiList.ItemsSource = null;
            }
            PoiList = null;
        }

        ~SheetScreen()
        {
            if (Dispatcher.CheckAccess()) Dispose();
        }
    }
}

/*
 * Shows an info view model's document in a scroll viewer with up and down arrows that scroll while
 * held. Loading is staged on the dispatcher: InitializeComponent runs asynchronously, then a
 * Render-priority step fills the document, shows the down arrow only if there is something to
 * scroll, and prepares a 25 ms timer. Holding an arrow scrolls one step at once and then one per
 * tick until the touch ends, and the held button is kept in the timer's Tag. Swapping the data
 * context refills the text, and Dispose detaches handlers and releases the image, document and
 * timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Veldedor.ViewModel;

namespace Veldedor.View
{
    /// <summary>
    /// Interaction logic for InfoSheetScreen.xaml
    /// </summary>
    public partial class InfoSheetScreen : UserControl,IDisposable
    {

        /// <summary>
        /// Created only when the document overflows the viewer, so it stays null for short text;
        /// its Tag holds the arrow being touched.
        /// </summary>
        private DispatcherTimer _scrollTimer;

        /// <summary>
        /// Null when DataContext is not an InfoScreenViewModel.
        /// </summary>
        public InfoScreenViewModel ViewModel
        {
            get { return DataContext as InfoScreenViewModel; }
            set{ DataContext = value;}
        }

        public InfoSheetScreen()
        {
            // InitializeComponent is queued on the dispatcher rather than run here, so named parts
            // such as InfoBlock and ScrollViewer exist only after it completes; OnCompleted then
            // does the first fill.
            this.Dispatcher.InvokeAsync(InitializeComponent).Completed += OnCompleted;
            this.Unloaded += OnUnloaded;
            this.DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Another info screen (INFO, ANRU, OIN) keeps this view and changes only its DataContext:
        /// its text is filled again from the top, as on load.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Setting the first view model, or clearing it, is ignored; only a swap from one
            // InfoScreenViewModel to another refills the text.
            if (!(e.OldValue is InfoScreenViewModel) || !(e.NewValue is InfoScreenViewModel)) return;
            ScrollViewer.ScrollToTop();
            // At the top there is nothing above, so the up arrow stays hidden until the reader
            // scrolls.
            ScrollUp.Visibility = Visibility.Hidden;
            OnLoaded(this, null);
        }

        private void OnCompleted(object sender, EventArgs eventArgs)
        {

            // Queued again at Render priority after InitializeComponent has run, so the document
            // is set and ScrollableHeight is read in a later dispatcher pass.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action) (() =>
            {
                InfoBlock.Document = ViewModel.GetDocument();
                // Is there content to scroll on?
                if (ScrollViewer.ScrollableHeight > 0)
                {
                   ScrollDown.Visibility = Visibility.Visible;
                       _scrollTimer = new DispatcherTimer();
                   _scrollTimer.Tick += ScrollTimerOnTick;
                    // The timer is only prepared here and starts when an arrow is touched; each
                    // tick moves 4 units, about 160 per second at 25 ms.
                    _scrollTimer.Interval = new TimeSpan(0, 0, 0, 0, 25);
                }
                else
                {
                    ScrollDown.Visibility = Visibility.Collapsed;
                }
            }));
        }

        /// <summary>
        /// The view can be loaded again: only the repeat that OnLoaded builds is stopped here.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_scrollTimer != null) _scrollTimer.Stop();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {

            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
            {

                // Same steps as the first fill, with a new timer made each time the text
                // overflows.
                InfoBlock.Document = ViewModel.GetDocument();

                // Is there content to scroll on?
                if (ScrollViewer.ScrollableHeight > 0)
                {
                    ScrollDown.Visibility = Visibility.Visible;

                    _scrollTimer = new DispatcherTimer();
                    _scrollTimer.Tick += ScrollTimerOnTick;
                    _scrollTimer.Interval = new TimeSpan(0, 0, 0, 0, 25);
                }
                else
                {
                    ScrollDown.Visibility = Visibility.Collapsed;
                }
            }));

        }

        /// <summary>
        /// Moves against the argument: from an offset of 100, a value of 30 leaves 70 and a value
        /// of -30 gives 130.
        /// </summary>
        public void OnInfoScroll(double verticalOffset)
        {
            ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset - verticalOffset);
        }

        private void ScrollTimerOnTick(object sender, EventArgs e)
        {
			  // DispatcherTimer ticks already run on the UI thread, so Invoke runs the step
			  // inline; the direction comes from the button stored in Tag.
			  this.Dispatcher.Invoke(() => { 
                      Scroll(_scrollTimer.Tag as UiElements.Button.BackBtn);
                  });
									  
        }

        private void ScrollUp_OnTouchUp(object sender, TouchEventArgs e)
        {
            // Both arrows are set from the final position, each hidden once that edge is reached.
            _scrollTimer.Stop();
            ScrollUp.Visibility = ScrollViewer.VerticalOffset > 0 ? Visibility.Visible : Visibility.Hidden;
            ScrollDown.Visibility = ScrollViewer.VerticalOffset >= ScrollViewer.ScrollableHeight ? Visibility.Hidden : Visibility.Visible;
            e.Handled = true;

        }
        private void ScrollDown_OnTouchDown(object sender, TouchEventArgs e)
        {
            // Both arrows share this handler; the touched button is stored so later ticks scroll
            // the same way, and one step runs at once before the first tick.
            _scrollTimer.Tag = sender;
	        Scroll(sender as UiElements.Button.BackBtn);
            _scrollTimer.Start();
            e.Handled = true;

        }
        private void Scroll(UiElements.Button.BackBtn scrollDir)
        {
            // The arrows are told apart by Name, and a step is taken only while there is room in
            // that direction, so the offset stops at 0 and at ScrollableHeight.
            if (scrollDir.Name == "ScrollDown" && ScrollViewer.VerticalOffset < ScrollViewer.ScrollableHeight)
            {
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + 4);
            }

            if (scrollDir.Name == "ScrollUp" && ScrollViewer.VerticalOffset > 0)
            {
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset - 4);
            }

            // Only the up arrow is updated on each step; the down arrow is set again when the
            // touch ends.
            ScrollUp.Visibility = ScrollViewer.VerticalOffset > 0 ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Detaches handlers, stops the timer and drops image and document references; run by the
        /// finalizer only on the UI thread.
        /// </summary>
        public void Dispose()
        {

            // Removes the shared handlers from both arrows: ScrollDown_OnTouchDown for touch down
            // on either, and ScrollUp_OnTouchUp for touch up and touch leave.
            ScrollUp.TouchDown -= ScrollDown_OnTouchDown;
			ScrollUp.TouchUp -= ScrollUp_OnTouchUp;
			ScrollUp.TouchLeave -= ScrollUp_OnTouchUp;
			ScrollDown.TouchDown -= ScrollDown_OnTouchDown;
			ScrollDown.TouchUp -= ScrollUp_OnTouchUp;
			ScrollDown.TouchLeave -= ScrollUp_OnTouchUp;

            if (_scrollTimer != null)
			{
				// Removing the tick handler drops the timer's reference back to this view.
				_scrollTimer.Tick -= ScrollTimerOnTick;
				_scrollTimer.Stop();
			}
			_scrollTimer = null;

			if (Image != null)
			{
				var bitmapImage = Image.Source as BitmapImage;
				if (bitmapImage != null && bitmapImage.StreamSource != null)
				{
					// The bitmap's source stream is closed before the image is detached, when the
					// image was loaded from a stream.
					bitmapImage.StreamSource.Dispose();
				}
				Image.Source = null;
			}

		Image = null;

			if (InfoBlock != null && InfoBlock.Document != null)
			{
				// InfoBlock is dropped only while it still holds a document.
				InfoBlock.Document = null;
				InfoBlock = null;
			}

			// The view model is cleared only on the UI thread.
			if (Dispatcher.CheckAccess()) {
				Dispatcher.Invoke(() => {
					ViewModel = null;
				});
			} 
        }

        ~InfoSheetScreen()
        {
            if (Dispatcher.CheckAccess()) Dispose();
        }
    }
}

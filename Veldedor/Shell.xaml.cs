/*
 * Main shell window that hosts a pinch-zoomable map image on a 1920x1080 frame and keeps the view
 * model's markers aligned with it. The constructor turns off stylus feedback and sets the view
 * model, and once the window is loaded its handle goes to a native helper. During a pinch the
 * image is resized about the frame centre and IsManipulating is set. When the gesture ends, each
 * project area, free point and matching link is moved from its stored 1920x1080 origin to the new
 * image size, and IsManipulating is cleared.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Veldedor.Modules.Model;
using Veldedor.ViewModel;

namespace Veldedor
{
    /// <summary>
    /// Interaction logic for Shell.xaml
    /// </summary>
    public partial class Shell
    {
        /// <summary>
        /// Called from OnLoaded, because the window handle exists only after the window has been
        /// created.
        /// </summary>
        [DllImport("DisableTouch.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetTouchDisableProperty(IntPtr hWnd);

        public ShellViewModel ViewModel
        {
            get { return (ShellViewModel)DataContext; }
            set { DataContext = value; }
        }

        public Shell()
        {
            this.InitializeComponent();
            // Tap, press-and-hold and touch feedback are turned off for the whole window, so
            // touches on the map show no system feedback visuals.
            Stylus.SetIsTapFeedbackEnabled(this, false);
            Stylus.SetIsPressAndHoldEnabled(this, false);
            Stylus.SetIsTouchFeedbackEnabled(this, false);
            ViewModel = new ShellViewModel();
            this.Loaded += OnLoaded;
            
        }



        private void OnLoaded(object sender, RoutedEventArgs e)
        {
		    SetTouchDisableProperty(new WindowInteropHelper(this).Handle);
        }

        private void Image_OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // The image size after the pinch; the remap below assumes the image is still centred
            // on the 1920x1080 frame, as the delta handler leaves it.
            var actualWidth = Image.ActualWidth;
            var actualHeight = Image.ActualHeight;
            foreach (var projectArea in ViewModel.ProjectAreaCollection)
            {
                // Each origin is kept in 1920x1080 coordinates, scaled as a fraction of that frame
                // and shifted by half the overflow. For an origin of (960,540) on a 3840x2160
                // image, x = 0.5*3840 - (3840-1920)/2 = 960, so the centre stays put, while (0,0)
                // moves to (-960,-540).
                var xPercent = projectArea.ScreenPosOrigin.X / 1920;
                var yPercent = projectArea.ScreenPosOrigin.Y / 1080;
                // Taken before InitPoint is overwritten on the next line; read afterwards, it
                // would measure from the new point instead.
                var offset = projectArea.ScreenPos.CurrentPoint - projectArea.ScreenPos.InitPoint;
                projectArea.ScreenPos.InitPoint = new Point(xPercent * actualWidth - (actualWidth - 1920) / 2, yPercent * actualHeight - (actualHeight - 1080) / 2);
                System.Console.WriteLine("projectArea x " + (projectArea.ScreenPos.CurrentPoint.X - projectArea.ScreenPos.InitPoint.X));
                System.Console.WriteLine("projectArea y " + (projectArea.ScreenPos.CurrentPoint.Y - projectArea.ScreenPos.InitPoint.Y));
                // Keeps the offset from the old initial point, so a moved marker shifts with its
                // new initial point.
                projectArea.ScreenPos.CurrentPoint = new Point(projectArea.ScreenPos.InitPoint.X + offset.X, projectArea.ScreenPos.InitPoint.Y + offset.Y);
            }
            foreach (var freePoi in ViewModel.FreePoi)
            {
                var xPercent = freePoi.ProjectPoi.ScreenPosOrigin.X / 1920;
                var yPercent = freePoi.ProjectPoi.ScreenPosOrigin.Y / 1080;
                // Free points use the same mapping but have a single position, with no offset to
                // carry over.
                freePoi.ProjectPoi.ScreenPos = new Point(xPercent * actualWidth - (actualWidth - 1920) / 2, yPercent * actualHeight - (actualHeight - 1080) / 2);
                // The link whose Id matches the point's sheet gets a new Dest with both points at
                // the new position; points with no such link are only moved.
                var first = ViewModel.Link.FirstOrDefault(l => l.Id == freePoi.ProjectSheet.Id);
                if (first != null)
                    first.Dest = new RefPoint {CurrentPoint = freePoi.ProjectPoi.ScreenPos, InitPoint = freePoi.ProjectPoi.ScreenPos};
            }
            // Cleared only after every marker has been moved.
            ViewModel.IsManipulating = false;
        }

        private void ImgBackground_OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            System.Console.WriteLine("scale " + e.DeltaManipulation.Scale.LengthSquared);
            ViewModel.IsManipulating = true;
            // A pinch resizes the map about the 1920x1080 frame's centre, the geometry the remap
            // above reads back from ActualWidth/ActualHeight.
            Image.Width *= e.DeltaManipulation.Scale.X;
            // Width and height are scaled by the gesture's separate X and Y factors, so the two
            // axes can change by different amounts.
            Image.Height *= e.DeltaManipulation.Scale.Y;
            // Centres the new size on the frame: a width of 1920 scaled by 1.5 becomes 2880, with
            // a left edge of (1920-2880)/2 = -480.
            Canvas.SetLeft(Image, (1920 - Image.Width) / 2);
            Canvas.SetTop(Image, (1080 - Image.Height) / 2);
        }
    }
}

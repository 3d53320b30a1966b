/*
 * Animates the ellipses in the control's LayoutRoot as a moving sine wave. The constructor gives
 * each ellipse its own translate transform with a fixed X offset and keeps the transforms in a
 * list. A dispatcher timer then ticks about every 33 ms, advancing one shared counter and setting
 * the Y of every listed transform from it. The timer runs from construction and Loaded until
 * Unloaded.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

#endregion

namespace Veldedor.Core.View
{
    /// <summary>
    /// Interaction logic for CoolLoader.xaml
    /// </summary>
    public partial class CoolLoader : UserControl
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        private readonly List<TranslateTransform> _translateList = new List<TranslateTransform>();

        private double _timerCount;

        public CoolLoader()
        {
            InitializeComponent();

            for (var i = 0; i < this.LayoutRoot.Children.Count; i++)
            {
                Ellipse currentEllipse = this.LayoutRoot.Children[i] as Ellipse;
                if (currentEllipse != null)
                {
                    // The offset uses the child index, so non-ellipse children still use up a
                    // step: child 0 sits at X = -50, child 3 at -35.
                    TranslateTransform translateTransform = new TranslateTransform {X = -50 + i*5};
                    this._translateList.Add(translateTransform);

                    currentEllipse.RenderTransform = new TransformGroup();
                    currentEllipse.RenderTransformOrigin = new Point(0.5, 0.5);

                    ((TransformGroup) currentEllipse.RenderTransform).Children.Add(translateTransform);
                }
            }

            this._timer.Tick += this.TimerOnTick;
            this._timer.Interval = new TimeSpan(0, 0, 0, 0, 33);
            this._timer.Start();
            // Stopped while out of the visual tree, so the dispatcher does not keep the control alive.
            this.Loaded += (sender, args) => this._timer.Start();
            this.Unloaded += (sender, args) => this._timer.Stop();
        }

        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            this._timerCount += 25;


            foreach (var translateTransform in this._translateList)
            {
                // Math.Sin works in radians, so Y stays within -10 to 10; for child 0 after two
                // ticks the argument is -50 + 50 = 0, giving Y = 0.
                translateTransform.Y = Math.Sin(translateTransform.X + this._timerCount)*10;
            }
        }
    }
}

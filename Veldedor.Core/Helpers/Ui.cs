/*
 * Extension methods for WPF element layout: several overloads measure how far an element sticks
 * out of a parent's bounds, and two helpers search the visual and logical trees. Each boundary
 * check maps the element's rectangle into the parent's coordinates and records an overhang per
 * axis. The tolerant overloads test the element's centre against the parent's edges, with a
 * 50-unit margin at the right and bottom. The NoTolerance overloads test the raw edges.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;

namespace Veldedor.Core.Helpers
{
    public static class Ui
    {
        /// <summary>
        /// Returns true if an UI element is past it's parent screen boundary.
        /// Additionally returns a vector with amount past the boundary axis.
        /// </summary>
        public static bool ElementPastBoundary(
            this FrameworkElement fe, out Vector pastEdgeVector)
        {
            var isPast = false;
            pastEdgeVector = new Vector();

            // Retrieve parent of element
            var parentControl = fe.Parent as FrameworkElement;

            // Only the logical parent from fe.Parent is used; without one, the result is false and
            // the vector stays zero.
            if (parentControl == null) return false;

            // A rect of the element position relative to the parent control
            var r = fe.TransformToAncestor(parentControl)
                              .TransformBounds(new Rect(0, 0, fe.ActualWidth, fe.ActualHeight));

            // Triggers once the horizontal centre passes 50 units short of the right edge, but
            // stores the full overhang of the right edge. For example, with a parent width of 800
            // and an element 100 wide at left 720, the centre is 770, which is above 750, so X is
            // 20. A 20-wide element at left 745 gives X = -35.
            if (r.Right - fe.ActualWidth / 2 > (parentControl.ActualWidth - 50))
            {
                pastEdgeVector.X = (r.Right - parentControl.ActualWidth);
            }

            // Runs after the right-edge test, so if both match, the left overhang (a negative
            // value) replaces X.
            if (r.Left + fe.ActualWidth/2 < 0)
            {
                pastEdgeVector.X = r.Left;
            }

            // Same rule as the horizontal one: the vertical centre is tested against the parent
            // height minus 50, and the full bottom overhang is stored.
            if (r.Bottom - fe.ActualHeight / 2> (parentControl.ActualHeight - 50))
            {
                pastEdgeVector.Y = (r.Bottom - parentControl.ActualHeight);
            }

            if (r.Top + fe.ActualHeight / 2 < 0)
            {
                pastEdgeVector.Y = r.Top;
            }

            // Either sign counts as past. A matched test that yields exactly zero, such as a
            // 40-wide element whose right edge sits at 800 in an 800-wide parent, still returns
            // false.
            if (Math.Abs(pastEdgeVector.X) > 0 || Math.Abs(pastEdgeVector.Y) > 0)
            {
                isPast = true;
            }

            return isPast;
        }

        /// <summary>
        /// Same tolerant check as the overload above, but against an explicit feParent, which can
        /// be any visual ancestor. TransformToAncestor throws if feParent is not an ancestor of fe.
        /// </summary>
        public static bool ElementPastBoundary(
            this FrameworkElement fe, FrameworkElement feParent, out Vector pastEdgeVector)
        {
            var isPast = false;
            pastEdgeVector = new Vector();

            if (feParent == null) return false;

            // A rect of the element position relative to the parent control
            var r = fe.TransformToAncestor(feParent)
                              .TransformBounds(new Rect(0, 0, fe.ActualWidth, fe.ActualHeight));

            if (r.Right - fe.ActualWidth / 2 > (feParent.ActualWidth - 50))
            {
                pastEdgeVector.X = (r.Right - feParent.ActualWidth);
            }

            if (r.Left + fe.ActualWidth / 2 < 0)
            {
                pastEdgeVector.X = r.Left;
            }

            if (r.Bottom - fe.ActualHeight / 2 > (feParent.ActualHeight - 50))
            {
                pastEdgeVector.Y = (r.Bottom - feParent.ActualHeight);
            }

            if (r.Top + fe.ActualHeight / 2 < 0)
            {
                pastEdgeVector.Y = r.Top;
            }

            if (Math.Abs(pastEdgeVector.X) > 0 || Math.Abs(pastEdgeVector.Y) > 0)
            {
                isPast = true;
            }

            return isPast;
        }

        /// <summary>
        /// Strict edge check that returns only the flag: with a parent 800 wide, a right edge at
        /// 801 is past, and one at 800 is not.
        /// </summary>
        public static bool ElementPastBoundary(
            this FrameworkElement fe, FrameworkElement feParent)
        {
            var isPast = false;
            Vector pastEdgeVector = new Vector();

            if (feParent == null) return false;

            // A rect of the element position relative to the parent control
            var r = fe.TransformToAncestor(feParent)
                              .TransformBounds(new Rect(0, 0, fe.ActualWidth, fe.ActualHeight));

            if (r.Right > feParent.ActualWidth)
            {
                pastEdgeVector.X = (r.Right - feParent.ActualWidth);
            }

            if (r.Left < 0)
            {
                pastEdgeVector.X = r.Left;
            }

            if (r.Bottom > feParent.ActualHeight)
            {
                pastEdgeVector.Y = (r.Bottom - feParent.ActualHeight);
            }

            if (r.Top < 0)
            {
                pastEdgeVector.Y = r.Top;
            }

            if (Math.Abs(pastEdgeVector.X) > 0 || Math.Abs(pastEdgeVector.Y) > 0)
            {
                isPast = true;
            }

            return isPast;
        }

        /// <summary>
        /// Same strict test as the overload above, but it also returns the overhang. A positive X
        /// or Y means past the right or bottom edge, and a negative value means past the left or
        /// top edge by its absolute amount.
        /// </summary>
        public static bool ElementPastBoundaryNoTolerance(
            this FrameworkElement fe, FrameworkElement feParent, out Vector pastVector)
        {
            var isPast = false;
            pastVector = new Vector();

            if (feParent == null) return false;

            // A rect of the element position relative to the parent control
            var r = fe.TransformToAncestor(feParent)
                              .TransformBounds(new Rect(0, 0, fe.ActualWidth, fe.ActualHeight));

            if (r.Right > feParent.ActualWidth)
            {
                pastVector.X = (r.Right - feParent.ActualWidth);
            }

            if (r.Left < 0)
            {
                pastVector.X = r.Left;
            }

            if (r.Bottom > feParent.ActualHeight)
            {
                pastVector.Y = (r.Bottom - feParent.ActualHeight);
            }

            if (r.Top < 0)
            {
                pastVector.Y = r.Top;
            }

            if (Math.Abs(pastVector.X) > 0 || Math.Abs(pastVector.Y) > 0)
            {
                isPast = true;
            }

            return isPast;
        }

        /// <summary>
        /// Depth-first, pre-order search of the visual tree below depObj, which is not itself
        /// tested. Each child is tried before its own descendants, so the first match in child
        /// order wins, and null means no match. The recursion goes as deep as the tree.
        /// </summary>
        public static T GetChildOfType<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null) return null;

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }

            return null;
        }

        public static bool IsChildOf(this DependencyObject depObj, object refObj)
        {
            // A null element or a null reference object both count as not contained.
            if (depObj == null || refObj == null) return false;

            // This looks only two logical levels deep, matching refObj against direct children and
            // grandchildren with Equals.
            // A child that is not a DependencyObject (e.g. string content) has no children.
            return LogicalTreeHelper.GetChildren(depObj).Cast<object>().Any(child => Equals(refObj, child)
                || child is DependencyObject && LogicalTreeHelper.GetChildren((DependencyObject) child)
                .Cast<object>()
                .Any(subChild => Equals(refObj, subChild)));
        }
    }
}

// Stand-in for the LoopPanel library (not served on NuGet): a ListBox whose items stand side by side in a loop,
// shifted left by Offset item widths (Offset 1 shows the second item where the first stood, the first wraps round).
using System;
using System.Windows;
using System.Windows.Controls;

namespace LoopPanel
{
    public class LoopingListBox : ListBox
    {
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(double),
            typeof(LoopingListBox), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.Inherits));

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        public LoopingListBox()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(LoopingPanel)));
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
            ScrollViewer.SetVerticalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
        }
    }

    /// <summary>
    /// Lays its children out in slots as wide as the widest child; the list's Offset reaches it by inheritance.
    /// </summary>
    public class LoopingPanel : Panel
    {
        public static readonly DependencyProperty OffsetProperty = LoopingListBox.OffsetProperty.AddOwner(typeof(LoopingPanel),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsArrange));

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        public LoopingPanel()
        {
            ClipToBounds = true;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var slot = new Size();
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(double.PositiveInfinity, availableSize.Height));
                slot.Width = Math.Max(slot.Width, child.DesiredSize.Width);
                slot.Height = Math.Max(slot.Height, child.DesiredSize.Height);
            }
            return new Size(double.IsInfinity(availableSize.Width) ? slot.Width : availableSize.Width, slot.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var count = InternalChildren.Count;
            var step = 0d;
            foreach (UIElement child in InternalChildren) step = Math.Max(step, child.DesiredSize.Width);
            for (var i = 0; i < count; i++)
            {
                // Position in slots, wrapped into [-1, count - 1) so an item leaving on the left comes back on the right.
                var position = ((i - Offset) % count + count) % count;
                if (position >= count - 1 && count > 1) position -= count;
                InternalChildren[i].Arrange(new Rect(position * step, 0, step, finalSize.Height));
            }
            return finalSize;
        }
    }
}

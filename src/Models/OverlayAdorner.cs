/*
 * Adorner that lays one UIElement over the adorned element and shades the area beneath it with
 * translucent black.
 */
using NAudio.Wave.SampleProviders;
using System.Media;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PeltaVio.Models
{
    public class OverlayAdorner : Adorner
    {
        private UIElement _overlayContent;

        public OverlayAdorner(UIElement adornedElement, UIElement overlayContent) : base(adornedElement)
        {
            _overlayContent = overlayContent;
            AddVisualChild(_overlayContent);
            AddLogicalChild(_overlayContent);
        }

        /// <summary>
        /// Exactly one visual child exists, so GetVisualChild returns it for any index.
        /// </summary>
        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _overlayContent;

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Content is sized to the adorned element's RenderSize, not finalSize, so it covers
            // exactly that element.
            _overlayContent.Arrange(new Rect(new Point(0, 0), AdornedElement.RenderSize));
            return finalSize;
        }

        /// <summary>
        /// Alpha 128 out of 255 is roughly 50% opacity, and passing null as the pen leaves the
        /// rectangle without an outline.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // 绘制半透明背景
            drawingContext.DrawRectangle(
                new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)),
                null,
                new Rect(RenderSize));
        }
    }
}

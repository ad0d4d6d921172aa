// Stand-in for OxyPlot.Wpf (not served here): drawing WPF content (templated data, elements) through a render context.
namespace OxyPlot
{
    using System.Windows;
    using OxyPlot.Wpf;
    using System.Windows.Controls;

    /// <summary>
    /// Content drawing on the WPF render context: the content is placed on the plot's canvas at a given box.
    /// A render context that is not the canvas context (e.g. a bitmap exporter) draws no content.
    /// </summary>
    public static class RenderContextExtensions
    {
        /// <summary>Draws content (an element, or data shown through the template) in the box left/top/width/height (NaN: its own size).</summary>
        public static void DrawContent(this IRenderContext rc, object content, DataTemplate template, double left, double top, double width, double height)
        {
            if (!(rc is CanvasRenderContext canvasContext) || content == null)
            {
                return;
            }

            var element = template == null && content is FrameworkElement e ? e : new ContentPresenter { Content = content, ContentTemplate = template };
            element.Width = width;
            element.Height = height;
            canvasContext.Add(element, left, top);
        }

        /// <summary>Draws content in the box, clipped to the clipping rectangle.</summary>
        public static void DrawClippedContent(this IRenderContext rc, OxyRect clippingRect, object content, DataTemplate template, Rect rect)
        {
            if (rc.SetClip(clippingRect))
            {
                rc.DrawContent(content, template, rect.Left, rect.Top, rect.Width, rect.Height);
                rc.ResetClip();
            }
            else
            {
                rc.DrawContent(content, template, rect.Left, rect.Top, rect.Width, rect.Height);
            }
        }
    }
}

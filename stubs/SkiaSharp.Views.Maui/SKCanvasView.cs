// Stand-in for SkiaSharp.Views.Maui.Controls (not served): a canvas view that paints into a raster surface of its size.
using Microsoft.Maui.Controls;

namespace SkiaSharp.Views.Maui
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    using SkiaSharp.Views.Maui;

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs>? PaintSurface;

        public SKSize CanvasSize { get; private set; }

        /// <summary>Paints the view: raises PaintSurface with a surface of the view's current size (nothing when it has no size).</summary>
        public void InvalidateSurface()
        {
            var width = (int)Math.Ceiling(Width);
            var height = (int)Math.Ceiling(Height);
            if (width <= 0 || height <= 0)
            {
                return;
            }
            var info = new SKImageInfo(width, height);
            using var surface = SKSurface.Create(info);
            CanvasSize = new SKSize(width, height);
            OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}

/*
 * Paints the MaskView overlay: a filled rectangle over the drawn area with a centered rounded
 * square left unfilled, then four stroked L-shaped brackets around the hole's corners. Every size
 * and color is read from the owning MaskView on each Draw, so property changes show on the next
 * redraw. State is saved before the fill and restored after the last bracket, so the fill, stroke
 * color, stroke size and cap stay within this drawing.
 */
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast;

public sealed partial class MaskView
{
    /// <summary>
    /// GraphicsView drawable implementation (isolated)
    /// </summary>
    private sealed class MaskDrawable : IDrawable
    {
        /// <summary>
        /// Back-reference set once by the constructor and used to read the current bindable values
        /// at draw time.
        /// </summary>
        private readonly MaskView m_Owner;

        public MaskDrawable(MaskView owner)
        {
            m_Owner = owner;
        }

        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            float width = dirtyRect.Width;
            float height = dirtyRect.Height;

            // Zero or negative sizes, such as before layout, skip drawing entirely.
            if (width <= 0 || height <= 0)
            {
                return;
            }

            float holeSize = m_Owner.HoleSize;
            float holeCornerRadius = m_Owner.HoleCornerRadius;
            float cornerLength = m_Owner.CornerLength;

            // Inner helper to draw one L corner by its outer apex
            void Corner(float cx, float cy, bool flipX, bool flipY, float startAngle, bool clockwise)
            {
                float diameter = holeCornerRadius * 2f;
                float dirX = flipX ? -1f : 1f;
                float dirY = flipY ? -1f : 1f;

                PathF path = new PathF();
                // Each bracket starts on the vertical arm cornerLength from the apex and runs
                // toward it. It then turns through a quarter arc of radius holeCornerRadius and
                // ends on the horizontal arm.
                path.MoveTo(cx, cy + dirY * cornerLength);
                path.LineTo(cx, cy + dirY * holeCornerRadius);

                // Bounding box of the arc circle, placed inside the hole at the apex
                float centerX = flipX ? cx - diameter : cx;
                float centerY = flipY ? cy - diameter : cy;
                float arcRight = centerX + diameter;
                float arcBottom = centerY + diameter;
                // A quarter turn, wrapped into 0..360: top-right 0 counter-clockwise gives 90, and
                // bottom-right 0 clockwise gives -90, which becomes 270.
                float endAngle = clockwise ? startAngle - 90f : startAngle + 90f;
                if (endAngle < 0f) endAngle += 360f;
                if (endAngle >= 360f) endAngle -= 360f;
                path.AddArc(centerX, centerY, arcRight, arcBottom, startAngle, endAngle, clockwise);
                path.LineTo(cx + dirX * cornerLength, cy);

                canvas.DrawPath(path);
            }

            float thickness = m_Owner.CornerThickness;
            Color cornerColor = m_Owner.CornerColor;

            // Hole rectangle (centered)
            float holeX = (width - holeSize) / 2f;
            float holeY = (height - holeSize) / 2f;

            // Full overlay: outer rect minus hole rect using even-odd winding
            PathF mask = new PathF();
            mask.AppendRectangle(0f, 0f, width, height);
            mask.AppendRoundedRectangle(holeX, holeY, holeSize, holeSize, holeCornerRadius);

            canvas.SaveState();
            canvas.FillColor = m_Owner.MaskColor;
            // Under EvenOdd, the hole stays clear whichever direction the two sub-paths wind.
            canvas.FillPath(mask, WindingMode.EvenOdd);

            // 4 L corners with rounded inner arc
            canvas.StrokeColor = cornerColor;
            canvas.StrokeSize = thickness;
            canvas.StrokeLineCap = LineCap.Butt;

            Corner(holeX, holeY, flipX: false, flipY: false, startAngle: 180f, clockwise: true);
            Corner(holeX + holeSize, holeY, flipX: true, flipY: false, startAngle: 0f, clockwise: false);
            Corner(holeX, holeY + holeSize, flipX: false, flipY: true, startAngle: 180f, clockwise: false);
            Corner(holeX + holeSize, holeY + holeSize, flipX: true, flipY: true, startAngle: 0f, clockwise: true);

            canvas.RestoreState();
        }
    }
}

/*
 * Draws a circular progress gauge on its own canvas: a full ring in RimColor, then an arc in
 * PointerColor, at PointerOpacity, covering Angle degrees. Each bindable property shares one
 * change callback that invalidates the view, and the GraphicsView then calls Draw again because
 * the view is its own drawable.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids.BatteryIndicator;

public sealed class Rim : GraphicsView, IDrawable
{
    const float RimThickness = 8f;
    /// <summary>
    /// This is half of RimThickness: the stroke is centred on the circle path, so shrinking the
    /// radius by 4 keeps the 8-wide stroke inside the view.
    /// </summary>
    const float RimOffset = 4f;

    static Color Transparent = Colors.Transparent;
    static float DefaultOpacity = (float)1.0;

    public static readonly BindableProperty RimColorProperty = BindableProperty.Create(
        propertyName: nameof(RimColor),
        returnType: typeof(Color),
        declaringType: typeof(Rim),
        defaultValue: Transparent,
        propertyChanged: Invalidate);

    /// <summary>
    /// Color of the border surrounding the progress.
    /// </summary>
    public Color RimColor { get { return (Color)GetValue(RimColorProperty); } set { SetValue(RimColorProperty, value); } }

    public static readonly BindableProperty PointerColorProperty = BindableProperty.Create(
        propertyName: nameof(PointerColor),
        returnType: typeof(Color),
        declaringType: typeof(Rim),
        defaultValue: Transparent,
        propertyChanged: Invalidate);

    /// <summary>
    /// Progress color.
    /// </summary>
    public Color PointerColor { get { return (Color)GetValue(PointerColorProperty); } set { SetValue(PointerColorProperty, value); } }

    public static readonly BindableProperty PointerOpacityProperty = BindableProperty.Create(
        propertyName: nameof(PointerOpacity),
        returnType: typeof(float),
        declaringType: typeof(Rim),
        defaultValue: DefaultOpacity,
        propertyChanged: Invalidate);

    /// <summary>
    /// Progress opacity.
    /// </summary>
    public float PointerOpacity { get { return (float)GetValue(PointerOpacityProperty); } set { SetValue(PointerOpacityProperty, value); } }

    public static readonly BindableProperty AngleProperty = BindableProperty.Create(
        propertyName: nameof(Angle),
        returnType: typeof(float),
        declaringType: typeof(Rim),
        propertyChanged: Invalidate);

    /// <summary>
    /// Angle of displayed progress. 0-360.
    /// </summary>
    public float Angle { get { return (float)GetValue(AngleProperty); } set { SetValue(AngleProperty, value); } }

    public Rim()
    {
        // Setting itself as the Drawable routes the GraphicsView's rendering into Draw below.
        Drawable = this;
    }

    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        // Nothing at all is drawn while either color is null, such as when one is bound to null.
        if (RimColor == null || PointerColor == null)
        {
            return;
        }

        // set aside thickness at edges
        float r = Math.Min(dirtyRect.Center.X, dirtyRect.Center.Y) - RimOffset;
        var dia = 2 * r;

        canvas.StrokeSize = RimThickness;
        canvas.StrokeColor = RimColor;
        canvas.DrawCircle(dirtyRect.Center.X, dirtyRect.Center.Y, r);

        canvas.StrokeLineCap = LineCap.Round;
        // WithAlpha replaces the color's own alpha with PointerOpacity, so any transparency in
        // PointerColor itself is not kept.
        canvas.StrokeColor = PointerColor.WithAlpha(PointerOpacity);

        // A zero or negative Angle leaves only the rim visible.
        if (Angle > 0)
        {
            if (Angle < 360)
            {
                // The arc starts at 90 and ends Angle degrees before it, drawn clockwise: Angle 90
                // gives an end of 0, and Angle 300 gives -210. The clamps hold the end within
                // -270..90.
                var a = 90 - Angle;
                a = Math.Max(-270, a);
                a = Math.Min(90, a);
                canvas.DrawArc(dirtyRect.Center.X - r, dirtyRect.Center.Y - r, dia, dia, 90, a, true, false);
            }
            else
            {
                // An Angle of 360 or more is shown as a complete circle in the pointer color over
                // the rim.
                canvas.DrawCircle(dirtyRect.Center.X, dirtyRect.Center.Y, r);
            }
        }
    }

    /// <summary>
    /// This is the shared propertyChanged callback for all four properties, so changing any of them
    /// repaints the view.
    /// </summary>
    static void Invalidate(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is Rim d)
        {
            d.Invalidate();
        }
    }
}

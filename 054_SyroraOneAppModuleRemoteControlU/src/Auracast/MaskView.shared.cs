/*
 * Declares MaskView, a GraphicsView whose drawing is handed to the nested MaskDrawable. Six
 * bindable properties hold the hole geometry, the bracket stroke and the colors. Each one defaults
 * to a constant below, and each is wired to one callback that invalidates the view so Draw runs
 * again with the new value.
 */
using Bindables.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast;

/// <summary>
/// Fullscreen mask with a transparent square hole and 4 orange corners.
/// </summary>
public sealed partial class MaskView : GraphicsView
{
    private const float HoleSizeDefault = 224f;               // square size
    private const float HoleCornerRadiusDefault = 16f;        // radius of the rounded hole corners
    private const float CornerLengthDefault = 64f;            // length of each corner arm
    private const float CornerThicknessDefault = 8f;          // stroke thickness
    private static readonly Color CornerColorDefault = Colors.Orange;
    private static readonly Color MaskColorDefault = Colors.Red;

    public MaskView()
    {
        // The drawable keeps this instance and reads its properties on every draw, so it is
        // created only once here.
        Drawable = new MaskDrawable(this);
    }

    /// <summary>
    /// Registered through the Bindables.Maui attribute, which takes its default from the named
    /// constant and calls InvalidateDrawing on change.
    /// </summary>
    [BindableProperty(typeof(float), DefaultValueField = nameof(HoleSizeDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
    public static readonly BindableProperty HoleSizeProperty;

    [BindableProperty(typeof(float), DefaultValueField = nameof(HoleCornerRadiusDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
    public static readonly BindableProperty HoleCornerRadiusProperty;

    [BindableProperty(typeof(float), DefaultValueField = nameof(CornerLengthDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
    public static readonly BindableProperty CornerLengthProperty;

    [BindableProperty(typeof(float), DefaultValueField = nameof(CornerThicknessDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
    public static readonly BindableProperty CornerThicknessProperty;

    [BindableProperty(typeof(Color), DefaultValueField = nameof(CornerColorDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
    public static readonly BindableProperty CornerColorProperty;

    [BindableProperty(typeof(Color), DefaultValueField = nameof(MaskColorDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
    public static readonly BindableProperty MaskColorProperty;

    /// <summary>
    /// Shared change callback for all six properties. The type check ignores any bindable that
    /// isn't a MaskView, and Invalidate asks for a repaint rather than drawing immediately.
    /// </summary>
    private static void InvalidateDrawing(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is MaskView view)
        {
            view.Invalidate();
        }
    }
}

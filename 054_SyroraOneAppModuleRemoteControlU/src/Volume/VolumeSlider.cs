/*
 * Draws a vertical level bar: a rounded background fills the view, and a bar of height BarHeight
 * times BarScale rises from the bottom edge. The control is its own drawable. Each of its four
 * bindable properties runs the same static callback on change, which invalidates the view so Draw
 * repaints with the new values. The static constructor sets the shared default color and scale
 * before registering the properties that read them.
 */
namespace Syrora.OneApp.Module.RemoteControl.UI.Volume;

public class VolumeSlider : global::Microsoft.Maui.Controls.GraphicsView, global::Microsoft.Maui.Graphics.IDrawable
{
    /// <summary>
    /// Shared default for both color properties, assigned in the static constructor before those
    /// properties are registered.
    /// </summary>
    private static global::Microsoft.Maui.Graphics.Color Transparent;

    /// <summary>
    /// Default bar scale of 1, so BarHeight is drawn unscaled unless BarScale is set.
    /// </summary>
    private static double DefaultScale;

    /// <summary>
    /// Each attribute names the property type, the change callback and, where set, the static field
    /// used as the default. The registrations in the static constructor match them.
    /// </summary>
    [global::Bindables.Maui.BindableProperty(
                typeof(double),
                OnPropertyChanged="Invalidate")]
    public static readonly global::Microsoft.Maui.Controls.BindableProperty BarHeightProperty;
    
    [global::Bindables.Maui.BindableProperty(
                typeof(global::Microsoft.Maui.Graphics.Color),
                OnPropertyChanged="Invalidate",
                DefaultValueField="Transparent")]
    public static readonly global::Microsoft.Maui.Controls.BindableProperty BarColorProperty;
    
    [global::Bindables.Maui.BindableProperty(
                typeof(global::Microsoft.Maui.Graphics.Color),
                OnPropertyChanged="Invalidate",
                DefaultValueField="Transparent")]
    public static readonly global::Microsoft.Maui.Controls.BindableProperty BarBackgroundColorProperty;
    
    [global::Bindables.Maui.BindableProperty(
                typeof(double),
                OnPropertyChanged="Invalidate",
                DefaultValueField="DefaultScale")]
    public static readonly global::Microsoft.Maui.Controls.BindableProperty BarScaleProperty;

    /// <summary>
    /// Change callback shared by all four properties. It resolves to this static overload by its
    /// three parameters, while the call inside goes to the view's parameterless Invalidate, which
    /// schedules a redraw.
    /// </summary>
    private static void Invalidate(global::Microsoft.Maui.Controls.BindableObject bindable, object oldValue, object newValue)
    {
        // The type check skips any other bindable object, though the properties are registered
        // only on VolumeSlider.
        if (bindable is VolumeSlider slider)
        {
            slider.Invalidate();
        }
    }

    public VolumeSlider()
    {
        // Pointing Drawable at itself makes the view call this class's Draw whenever it repaints.
        Drawable = this;
    }

    public void Draw(global::Microsoft.Maui.Graphics.ICanvas canvas, global::Microsoft.Maui.Graphics.RectF dirtyRect)
    {
        // Clipping to a rounded rectangle with radius 32 keeps the square-cornered bar drawn later
        // inside the rounded outline.
        var clipPath = new global::Microsoft.Maui.Graphics.PathF();
        clipPath.AppendRoundedRectangle(dirtyRect, 32f);
        canvas.ClipPath(clipPath);

        // Scaled bar height: for example, BarHeight 100 with BarScale 1.5 gives 150.
        var height = (float)(BarHeight * BarScale);

        // The background is painted on every draw, even when no bar follows.
        canvas.SetFillPaint(new global::Microsoft.Maui.Graphics.SolidPaint(BarBackgroundColor), dirtyRect);
        canvas.FillRoundedRectangle(dirtyRect, 32f);

        // Heights under one unit, including the default BarHeight of 0, draw only the background.
        if (height < 1) return;

        canvas.SetFillPaint(new global::Microsoft.Maui.Graphics.SolidPaint(BarColor), dirtyRect);

        // A negative height grows the rectangle upward from the bottom edge. With a 200-high rect
        // and a height of 150, the bar covers y 50 to 200.
        canvas.FillRectangle(0, dirtyRect.Height, dirtyRect.Width, -height);
    }

    /// <summary>
    /// Property type: <see cref="double"/>
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    public double BarHeight
    {
        get
        {
            return (double)GetValue(BarHeightProperty);
        }
        set
        {
            SetValue(BarHeightProperty, value);
        }
    }
    
    /// <summary>
    /// Property type: <see cref="global::Microsoft.Maui.Graphics.Color"/>
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    public global::Microsoft.Maui.Graphics.Color BarColor
    {
        get
        {
            return (global::Microsoft.Maui.Graphics.Color)GetValue(BarColorProperty);
        }
        set
        {
            SetValue(BarColorProperty, value);
        }
    }
    
    /// <summary>
    /// Property type: <see cref="global::Microsoft.Maui.Graphics.Color"/>
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    public global::Microsoft.Maui.Graphics.Color BarBackgroundColor
    {
        get
        {
            return (global::Microsoft.Maui.Graphics.Color)GetValue(BarBackgroundColorProperty);
        }
        set
        {
            SetValue(BarBackgroundColorProperty, value);
        }
    }
    
    /// <summary>
    /// Property type: <see cref="double"/>
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    public double BarScale
    {
        // Multiplies BarHeight in Draw. Values over 1 stretch the bar, and anything taller than
        // the view is cut off by the clip.
        get
        {
            return (double)GetValue(BarScaleProperty);
        }
        set
        {
            SetValue(BarScaleProperty, value);
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    static VolumeSlider()
    {
        // These two must be assigned before the Create calls below, which read them as defaults.
        // In the other order, BarColor and BarBackgroundColor would default to null and BarScale
        // to 0, which would hide the bar.
        Transparent = global::Microsoft.Maui.Graphics.Colors.Transparent;
        DefaultScale = 1;
        // BarHeight has a null default, so this double property starts at 0.
        BarHeightProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
            "BarHeight",
            typeof(double),
            typeof(VolumeSlider),
            null,
            global::Microsoft.Maui.Controls.BindingMode.OneWay,
            null,
            Invalidate,
            null,
            null,
            null);
        BarColorProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
            "BarColor",
            typeof(global::Microsoft.Maui.Graphics.Color),
            typeof(VolumeSlider),
            Transparent,
            global::Microsoft.Maui.Controls.BindingMode.OneWay,
            null,
            Invalidate,
            null,
            null,
            null);
        BarBackgroundColorProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
            "BarBackgroundColor",
            typeof(global::Microsoft.Maui.Graphics.Color),
            typeof(VolumeSlider),
            Transparent,
            global::Microsoft.Maui.Controls.BindingMode.OneWay,
            null,
            Invalidate,
            null,
            null,
            null);
        BarScaleProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
            "BarScale",
            typeof(double),
            typeof(VolumeSlider),
            DefaultScale,
            global::Microsoft.Maui.Controls.BindingMode.OneWay,
            null,
            Invalidate,
            null,
            null,
            null);
    }
}

/*
 * Draws a circular progress gauge made of three paths: a full rim circle, a face arc swept
 * clockwise from the top, and a small pointer dot just past the arc's end. A change to Value is
 * turned into degrees and stored in Angle, either directly or through an animation that starts at
 * zero. Each change of Angle, Width or Height, and each brush change, calls RePaint. RePaint
 * rebuilds all three geometries and then runs DrawingEndedCommand. Face and rim switch to
 * theme-bound success colors once Value reaches 100.
 */
using System;
using System.Windows.Input;
using Bindables.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DailyWearTimeOverview;

public partial class ActivityRing : AbsoluteLayout
{
    /// <summary>
    /// The value between 0 and 100.
    /// </summary>
    [BindableProperty(typeof(double), OnPropertyChanged = nameof(OnValuePropertyChanged), DefaultValueField = nameof(DefaultValue))]
    public static readonly BindableProperty ValueProperty;

    /// <summary>
    /// The rim brush.
    /// </summary>
    [BindableProperty(typeof(Brush), OnPropertyChanged = nameof(OnGaugeShapePropertyChanged), DefaultValueField = nameof(_defaultRimBrush))]
    public static readonly BindableProperty RimBrushProperty;

    /// <summary>
    /// The face brush.
    /// </summary>
    [BindableProperty(typeof(Brush), OnPropertyChanged = nameof(OnGaugeShapePropertyChanged), DefaultValueField = nameof(_defaultFaceBrush))]
    public static readonly BindableProperty FaceBrushProperty;

    /// <summary>
    /// The pointer brush.
    /// </summary>
    [BindableProperty(typeof(Brush), OnPropertyChanged = nameof(OnGaugeShapePropertyChanged), DefaultValueField = nameof(_defaultPointerBrush))]
    public static readonly BindableProperty PointerBrushProperty;

    /// <summary>
    /// Whether value change animation is enabled.
    /// </summary>
    [BindableProperty(typeof(bool), DefaultValueField = nameof(DefaultAnimationIsEnabled))]
    public static readonly BindableProperty PointerAnimationIsEnabledProperty;

    /// <summary>
    /// The minimum length of value change animation.
    /// </summary>
    [BindableProperty(typeof(uint), DefaultValueField = nameof(DefaultAnimationMinimumLength))]
    public static readonly BindableProperty PointerAnimationMinimumLengthProperty;

    /// <summary>
    /// The length of 360 degrees pointer turn length.
    /// </summary>
    [BindableProperty(typeof(uint), DefaultValueField = nameof(DefaultAnimation360DegLength))]
    public static readonly BindableProperty PointerAnimation360DegLengthProperty;

    /// <summary>
    /// The easing of value change animation.
    /// </summary>
    [BindableProperty(typeof(Easing), DefaultValueField = nameof(_defaultPointerAnimationEasing))]
    public static readonly BindableProperty PointerAnimationEasingProperty;

    /// <summary>
    /// The command that is executed when <see cref="RePaint"/> is finished.
    /// </summary>
    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty DrawingEndedCommandProperty;

    /// <summary>
    /// One full turn in radians; CalculateAngle folds larger angles back into a single turn.
    /// </summary>
    private const double FullAngle = 2.0 * Math.PI;

    /// <summary>
    /// Half a turn in radians. ToRads uses it, and RePaint compares against it to set the arc's
    /// large-arc flag.
    /// </summary>
    private const double HalfAngle = Math.PI;

    /// <summary>
    /// Radians added to the end angle so the pointer dot sits slightly ahead of the face arc's end.
    /// </summary>
    private const double PointerOffset = 0.04;

    private const double DefaultValue = 0.0;

    private const uint DefaultAnimationMinimumLength = 500U;

    private const uint DefaultAnimation360DegLength = 1000U;

    private const bool DefaultAnimationIsEnabled = false;

    private static readonly Easing _defaultPointerAnimationEasing = Easing.CubicOut;

    private static readonly Brush _defaultRimBrush = Brush.Gray;

    private static readonly Brush _defaultFaceBrush = Brush.Red;

    private static readonly Brush _defaultPointerBrush = Brush.White;

    /// <summary>
    /// Angle in degrees, where 100 of Value maps to 360.
    /// </summary>
    private double _angle;

    /// <summary>
    /// Executed when value change animation is finished.
    /// </summary>
    public EventHandler PointerAnimationFinished { get; set; }

    /// <summary>
    /// Executed when value change animation is started.
    /// </summary>
    public EventHandler PointerAnimationStarted { get; set; }

    /// <summary>
    /// Each set raises OnPropertyChanged, so every animation frame triggers a repaint.
    /// </summary>
    private double Angle
    {
        get => _angle;
        set
        {
            _angle = value;
            OnPropertyChanged(nameof(Angle));
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ActivityRing"/> class.
    /// </summary>
    public ActivityRing()
    {
        InitializeComponent();
    }

    private void AnimatePointer(double from, double to)
    {
        PointerAnimationStarted?.Invoke(this, EventArgs.Empty);
        // The animation length comes from the target angle alone, so the start angle does not
        // affect it. PointerAnimationFinished is raised from the finished callback.
        new Animation(v => Angle = v, from, to).Commit(this, nameof(Animation), length: CalculatePointerAnimationTotalLength(to), easing: PointerAnimationEasing,
            finished: ((v, c) => PointerAnimationFinished?.Invoke(this, EventArgs.Empty)));
    }

    /// <summary>
    /// Notifies that a property has changed. <see cref="RePaint"/> under the hood.
    /// </summary>
    /// <param name="propertyName">Name of the changed property.</param>
    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        // Width and Height are included so a layout resize redraws the paths at the new size.
        if (propertyName is nameof(Angle) or nameof(Width) or nameof(Height))
        {
            RePaint();
        }
    }

    private static void OnGaugeShapePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ActivityRing gauge)
        {
            gauge.RePaint();
        }
    }

    private static void OnValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Changes smaller than 0.01 are ignored, and so are old or new values that are not
        // doubles.
        if (bindable is ActivityRing gauge && newValue is double to && oldValue is double from && Math.Abs(from - to) >= 0.01)
        {
            // While the gauge is hidden, the new value is dropped and Angle keeps its previous
            // value.
            if (!gauge.IsVisible)
            {
                return;
            }

            // For example, Value 25 gives 90 degrees and Value 150 gives 540 degrees.
            var angle = (360.0 * to) / 100;
            if (gauge.PointerAnimationIsEnabled)
            {
                // Each animated change sweeps up from zero rather than from the current angle.
                gauge.AnimatePointer(0, angle);
            }
            else
            {
                gauge.Angle = angle;
            }
        }
    }

    /// <summary>
    /// Repaints the paths of <see cref="ActivityRing"/>.
    /// </summary>
    private void RePaint()
    {
        // Needs positive WidthRequest and HeightRequest. The center uses these requested sizes,
        // while the radius and stroke use the actual Width and Height.
        if (WidthRequest <= 0 || HeightRequest <= 0 || !IsVisible)
        {
            return;
        }

        // For a 200 by 100 layout, the radius is 40 and the pointer and stroke size is 5.
        var radius = (Math.Min(Height, Width) * 0.4);
        var center = new Point((WidthRequest / 2), (HeightRequest / 2));
        var pointerSize = 0.05 * Math.Min(Height, Width);

        // At Angle 0, only the rim is shown.
        PathPointer.IsVisible = Angle > 0;
        PathFace.IsVisible = Angle > 0;
        PathPointer.StrokeThickness = pointerSize;
        PathFace.StrokeThickness = pointerSize;
        PathRim.StrokeThickness = pointerSize;

        SetPathsColors();

        var calculatedAngle = CalculateAngle();

        // Angles are measured clockwise from the top, so x uses sine and y subtracts cosine
        // because screen y grows downward. At π/2 this gives (center.X + radius, center.Y).
        var points = new Point(center.X + (radius * Math.Sin(calculatedAngle)), (center.Y - (radius * Math.Cos(calculatedAngle))));
        var pointerDx = new Point(center.X + (radius * Math.Sin(calculatedAngle + PointerOffset)), (center.Y - (radius * Math.Cos(calculatedAngle + PointerOffset))));

        // pointerSize serves as the dot's radius, so the dot is twice as wide as the stroke.
        PathPointer.Data = new EllipseGeometry(new Point(pointerDx.X, pointerDx.Y), pointerSize, pointerSize);

        PathRim.Data = new EllipseGeometry(center, radius, radius);

        // The arc uses the large-arc flag once the angle reaches π; otherwise the shorter arc
        // between the same two points would be drawn.
        PathFace.Data = new PathGeometry
        {
            Figures = new PathFigureCollection()
            {
                new PathFigure
                {
                    // The arc starts at the top of the rim, which is the zero-angle point used for
                    // the end point.
                    StartPoint = new Point(center.X, (center.Y - radius)),
                    Segments = new PathSegmentCollection()
                    {
                        new ArcSegment(points, new Size(radius, radius), 0, SweepDirection.Clockwise, (calculatedAngle >= HalfAngle)),
                    },
                },
            },
        };

        // Runs after every repaint, which includes each animation frame and each resize.
        DrawingEndedCommand?.Execute(null);
    }

    private double CalculateAngle()
    {
        // For 540 degrees this gives 3π; the angle exceeds 2π, spinCount is 1, and the result is
        // π. Exactly 360 degrees stays at 2π.
        var angle = ToRads(Angle);
        if (angle > FullAngle)
        {
            var spinCount = (int)(angle / FullAngle);
            angle -= FullAngle * spinCount;
        }

        if (angle == 0)
        {
            // A zero angle is nudged to 0.05 rad so that the arc's end point differs from its
            // start point.
            angle += 0.05;
        }

        return angle;
    }

    private void SetPathsColors()
    {
        // Set face of gauge

        if (Value >= 100)
        {
            // At 100 or above, the fixed success colors replace the configured face and rim
            // brushes.
            SetSuccessColors();
        }
        else
        {
            SetDefaultColors();
        }
    }

    private void SetDefaultColors()
    {
        // A null brush leaves the current stroke unchanged.
        if (FaceBrush is not null)
        {
            PathFace.Stroke = FaceBrush;
        }

        if (RimBrush is not null)
        {
            PathRim.Stroke = RimBrush;
        }
    }

    private void SetSuccessColors()
    {
        // Light and dark variants are looked up by resource key as Color values.
        var successColor = Application.Current.GetResource<Color>("Success_03_Light_Color");
        var successColorDark = Application.Current.GetResource<Color>("Success_03_Dark_Color");

        // The stroke is bound to the app theme, so it follows light and dark mode changes without
        // a repaint.
        PathFace.SetAppThemeColor(Shape.StrokeProperty, successColor, successColorDark);
        PathRim.SetAppThemeColor(Shape.StrokeProperty, successColor, successColorDark);
    }

    /// <summary>
    /// For example, 180 degrees gives π.
    /// </summary>
    private static double ToRads(double degrees) => (degrees * HalfAngle) / 180.0;

    private uint CalculatePointerAnimationTotalLength(double angle)
    {
        // With the defaults of 1000 per turn and a 500 minimum: 90° gives max(500, 250) = 500,
        // 270° gives 750, and 540° truncates to one whole turn, giving 1000.
        return angle >= 360.0
            ? PointerAnimation360DegLength * (uint)(angle / 360)
            : (uint)Math.Max(PointerAnimationMinimumLength, PointerAnimation360DegLength * (angle / 360));
    }
}

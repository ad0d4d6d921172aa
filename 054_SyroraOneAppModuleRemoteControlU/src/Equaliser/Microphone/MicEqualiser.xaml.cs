/*
 * Draws an interactive equaliser on a graphics canvas: a curve through one draggable knob per
 * equaliser option, with separator lines, a zero marker and a knob at each option's column. Knob
 * heights come from each option's FrequencyRange, and dragging a knob writes the new value back to
 * its option. Per-option subscriptions then move the knobs and invalidate the canvas. Redraw
 * empties the knob list and Draw rebuilds it from Options for the current bounds. OnNavigatedTo
 * creates the container the subscriptions are added to, and BeforeNavigatedFrom disposes it.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser;

namespace Syrora.OneApp.Module.RemoteControl.UI.Equaliser.Microphone;

public partial class MicEqualiser : IDrawable, INavigationAware
{
    /// <summary>
    /// Suffixed with the knob's index in RefreshKnobsPosition, so each knob has its own named
    /// animation on this view.
    /// </summary>
    private const string KnobAnimationKey = "KnobAnimation";
    /// <summary>
    /// Alpha of the halo drawn around a knob while it is being dragged.
    /// </summary>
    private const float ThumbOuterOpacity = 0.5f;
    /// <summary>
    /// Together with CanvasBottomPadding this shrinks the drawing area vertically; a 300-high
    /// canvas gives bounds from Y 30 with height 240.
    /// </summary>
    private const float CanvasTopPadding = 30;
    private const float CanvasBottomPadding = 30;
    /// <summary>
    /// Fraction of the bounds width taken off the first knob's distance from each side; a 400-wide
    /// area gives an offset of 20.
    /// </summary>
    private const double SideAbsOffsetScreenWidthFactor = 0.05;

    [BindableProperty(typeof(float),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty LineWidthProperty;

    [BindableProperty(typeof(Color),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty LineColorProperty;

    [BindableProperty(typeof(Color),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty LineBackgroundProperty;

    [BindableProperty(typeof(Color),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty ThumbColorProperty;

    [BindableProperty(typeof(Color),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty ThumbTouchedColorProperty;

    [BindableProperty(typeof(Color),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty ThumbBorderColorProperty;

    [BindableProperty(typeof(Color),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty SeparatorColorProperty;

    [BindableProperty(typeof(Color),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty ZeroPointBelowTouchPointColorProperty;

    [BindableProperty(typeof(Color),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty ZeroPointOverTouchPointColorProperty;

    [BindableProperty(typeof(Color),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty ZeroPointBorderBelowTouchPointColorProperty;

    [BindableProperty(typeof(Color),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty ZeroPointBorderOverTouchPointColorProperty;

    /// <summary>
    /// Empty list shared by every instance as the default for Options, so a control with no bound
    /// options builds no knobs.
    /// </summary>
    private static readonly IList<EqualiserOptionViewModel> _defaultEqualiserOptions = new List<EqualiserOptionViewModel>();

    [BindableProperty(typeof(IList<EqualiserOptionViewModel>),
        OnPropertyChanged = nameof(OnOptionsPropertyChanged),
        DefaultValueField = nameof(_defaultEqualiserOptions)
    )]
    public static readonly BindableProperty OptionsProperty;

    [BindableProperty(typeof(string),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty ValuePostfixProperty;

    /// <summary>
    /// OneWayToSource, so the control reports whether a knob is being dragged to the bound source
    /// rather than reading it.
    /// </summary>
    [BindableProperty(typeof(bool),
       BindingMode = BindingMode.OneWayToSource
   )]
    public static readonly BindableProperty IsScrollingProperty;

    [BindableProperty(typeof(float),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty ThumbSizeProperty;
    [BindableProperty(typeof(float),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty StrokeWidthProperty;
    [BindableProperty(typeof(float),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty TouchHandicapProperty;
    [BindableProperty(typeof(bool),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty SnapToValueProperty;
    [BindableProperty(typeof(ICommand),
        OnPropertyChanged = nameof(RedrawOnPropertyChanged)
    )]
    public static readonly BindableProperty EqualiserValueSelectedCommandProperty;

    /// <summary>
    /// Every visual property change goes through Redraw, which empties the knob list so the next
    /// Draw rebuilds the knobs with the new sizes.
    /// </summary>
    private static void RedrawOnPropertyChanged(BindableObject bindableObject, object? oldValue, object? newValue)
    {
        (bindableObject as MicEqualiser)?.Redraw();
    }

    private static void OnOptionsPropertyChanged(BindableObject bindableObject, object? oldValue, object? newValue)
    {
        if (bindableObject is MicEqualiser equaliserView)
        {
            // Subscriptions are replaced for the new list before the knobs are rebuilt from it.
            equaliserView.OnOptionsChanged();
            equaliserView.Redraw();
        }
    }

    /// <summary>
    /// One knob per option, in the same order as Options; Draw fills it when empty and Redraw
    /// empties it.
    /// </summary>
    private readonly List<Knob> _knobs = new List<Knob>();

    /// <summary>
    /// The view is its own IDrawable, and the start, drag and end touch events drive knob selection
    /// and value changes.
    /// </summary>
    public MicEqualiser()
    {
        InitializeComponent();
        SizeChanged += (_, _) => OnSizeChanged();
        Drawable = this;
        StartInteraction += OnDragStarted;
        DragInteraction += OnDrag;
        EndInteraction += OnDragEnded;
    }

    /// <inheritdoc />
    public void OnNavigatedTo()
    {
        // Must run before OnOptionsChanged so the new subscriptions have a container to be added
        // to and later disposed with.
        _optionsComposite = new CompositeDisposable();
        OnOptionsChanged();
    }

    /// <inheritdoc />
    public void BeforeNavigatedFrom()
    {
        // Ends every option subscription. An Rx CompositeDisposable disposes anything added after
        // this immediately.
        _optionsComposite?.Dispose();
    }

    private void OnSizeChanged()
    {
        // Skips layout passes before the view has a real size.
        if (Width <= 0 || Height <= 0)
        {
            return;
        }

        // A size change goes through Redraw, so the knobs are rebuilt for the new bounds on the
        // next Draw.
        Redraw();
    }

    private void ClearTouchPoints()
    {
        _knobs.Clear();
    }

    /// <inheritdoc />
    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        canvas.Antialias = true;

        // Bounds are the dirty rectangle minus the top and bottom paddings, and are kept in
        // _bounds for the touch handlers and knob refreshes.
        _bounds = new RectF(dirtyRect.X, dirtyRect.Y + CanvasTopPadding, dirtyRect.Width,
            dirtyRect.Height - CanvasTopPadding - CanvasBottomPadding);

        // The knobs are rebuilt only when the list is empty, which happens on the first draw and
        // after every Redraw.
        if (_knobs.Count == 0)
        {
            ClearTouchPoints();
            CreateKnobs(_bounds);
        }

        // The curve and its fill are drawn first so the columns and knobs are painted on top.
        DrawEqualiserLines(canvas, _bounds);
        DrawOptions(canvas, _bounds);
    }

    private void DrawEqualiserLines(ICanvas canvas, RectF bounds)
    {
        if (_knobs.Count == 0)
        {
            return;
        }

        // The stroke starts at the left edge of the canvas, level with the first knob, so the
        // curve comes in flat.
        var firstKnob = _knobs[0];

        var path = new PathF();

        // Path start: Line from Screen's left side to first knob
        path.MoveTo(0, firstKnob.Position.Y);
        path.LineTo(firstKnob.Position.X, firstKnob.Position.Y);

        var optionsCount = _knobs.Count;

        // Points -> graph: Cubic spline curves from knob to knob
        for (var x = 0; x < optionsCount; x++)
        {
            var startPoint = _knobs[x].Position;

            // After the last knob the curve runs flat to 10 past the right bound, at the last
            // knob's height.
            var endPoint = x + 1 >= optionsCount
                ? new PointF(bounds.Right + 10, startPoint.Y)
                : _knobs[x + 1].Position;

            DrawEqualiserLine(path, startPoint, endPoint);
        }

        // The stroke path stays open, while this copy is closed along the bottom of the bounds so
        // the area under the curve can be filled.
        var fillPath = new PathF(path);

        // Fillpath: Line from Screen's bottom right to bottom left
        fillPath.LineTo(new PointF(bounds.Right, bounds.Bottom));
        fillPath.LineTo(new PointF(bounds.Left, bounds.Bottom));
        fillPath.Close();

        canvas.FillColor = LineBackground;
        canvas.FillPath(fillPath);

        canvas.StrokeSize = LineWidth;
        canvas.StrokeColor = LineColor;
        canvas.StrokeLineCap = LineCap.Round;
        canvas.DrawPath(path);
    }

    private void DrawOptions(ICanvas canvas, RectF bounds)
    {
        foreach (var knob in _knobs)
        {
            // Drawn in this order: a thin full-height separator, a bold line from the bottom up to
            // the knob, the zero marker, then the knob on top.
            DrawVerticalLine(canvas, knob.Position.X, bounds);
            DrawBoldVerticalLine(canvas, knob.Position, bounds);
            DrawZeroPoints(canvas, knob, bounds);
            DrawKnob(canvas, knob);
        }
    }

    private void DrawKnob(ICanvas canvas, Knob knob)
    {
        canvas.StrokeSize = StrokeWidth;

        if (knob.Touched)
        {
            canvas.FillColor = ThumbTouchedColor.WithAlpha(ThumbOuterOpacity);
            // The halo has twice the knob's radius.
            canvas.FillCircle(knob.Position, knob.Radius * 2);
        }

        canvas.StrokeColor = ThumbBorderColor;
        // The border is stroked first, and the same-radius fill then covers its inner half.
        canvas.DrawCircle(knob.Position, knob.Radius);

        canvas.FillColor = knob.Touched ? ThumbTouchedColor : ThumbColor;
        canvas.FillCircle(knob.Position, knob.Radius);
    }

    private void DrawZeroPoints(ICanvas canvas, Knob knob, RectF bounds)
    {
        float? GetZeroPointHeight()
        {
            if (Options == null)
            {
                return null;
            }

            // Every knob's zero marker uses the first option's range to find the pixel height of
            // value 0.
            return Options[0].FrequencyRange.ValueToPixel(0, bounds);
        }

        var isUpwards = knob.Option.Value > 0;
        var zeroPointHeight = GetZeroPointHeight();

        if (zeroPointHeight.HasValue)
        {
            // A positive value gets a larger marker in the line colours. With LineWidth 2 that is
            // an outer circle of radius 6 and an inner one of 4; otherwise 4 and 2.
            var zeroPointRadius = isUpwards ? LineWidth * 2 : LineWidth;
            canvas.FillColor = isUpwards ? LineColor : ThumbBorderColor;
            canvas.FillCircle(new PointF(knob.Position.X, zeroPointHeight.Value), zeroPointRadius + LineWidth);
            canvas.FillColor = isUpwards ? LineBackground : ZeroPointOverTouchPointColor;
            canvas.FillCircle(new PointF(knob.Position.X, zeroPointHeight.Value), zeroPointRadius);
        }
    }

    private void DrawVerticalLine(ICanvas canvas, float centerX, RectF bounds)
    {
        var path = new PathF();
        path.MoveTo(centerX, bounds.Top);
        path.LineTo(centerX, bounds.Bottom);

        canvas.StrokeSize = LineWidth;
        canvas.StrokeLineCap = LineCap.Butt;
        canvas.StrokeColor = SeparatorColor;
        canvas.DrawPath(path);
    }

    private void DrawBoldVerticalLine(ICanvas canvas, PointF center, RectF bounds)
    {
        var path = new PathF();
        path.MoveTo(center.X, bounds.Bottom);
        path.LineTo(center.X, center.Y);

        canvas.StrokeSize = LineWidth * 2;
        canvas.StrokeLineCap = LineCap.Butt;
        canvas.StrokeColor = LineColor;
        canvas.DrawPath(path);
    }


    private void DrawEqualiserLine(PathF path, PointF startPoint, PointF endPoint)
    {
        //Calculate the midpoint of the two points
        var midPoint = new PointF(((startPoint.X + endPoint.X) * 0.5f), ((startPoint.Y + endPoint.Y) * 0.5f));

        //Calculate the control points for the cubic spline curve
        var controlPoint1 = new PointF(midPoint.X, startPoint.Y);
        // Both control points sit at the middle X and keep the end heights, so the curve leaves
        // and reaches each knob flat. For (100,50) to (200,150) they are (150,50) and (150,150).
        var controlPoint2 = new PointF(midPoint.X, endPoint.Y);

        // Add the cubic spline curve to the path
        path.CurveTo(controlPoint1, controlPoint2, endPoint);
    }

    public void Redraw()
    {
        if (Width <= 0 || Height <= 0)
        {
            return;
        }

        // Emptying the knobs makes the next Draw recreate them. Invalidate is posted to the main
        // thread because property changes may come from any thread.
        ClearTouchPoints();

        MainThread.BeginInvokeOnMainThread(Invalidate);
    }

    private void OnOptionsChanged()
    {
        // Clear disposes the previous options' subscriptions before new ones are made.
        _optionsComposite?.Clear();

        if (Options is not { } p) return;

        foreach (var option in p)
        {
            // WhenAnyValue emits the current values on subscribe, so each option triggers one
            // refresh right away. Knob positions are updated on the calling thread and the
            // invalidation on the main scheduler.
            var disposable = option
                .WhenAnyValue(x => x.Value, x => x.Focused)
                .Do(_ => RefreshKnobsPosition())
                .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                .Do(_ => Invalidate())
                .Subscribe();

            _optionsComposite?.Add(disposable);
        }
    }

    private void RefreshKnobsPosition()
    {
        var i = 0;
        foreach (var knob in _knobs)
        {
            // SnapToValue chooses the snapped pixel height instead of the exact one.
            var pixelValue = SnapToValue
                ? knob.Option.FrequencyRange.ValueToSnappedPixel(knob.Option.Value, _bounds)
                : knob.Option.FrequencyRange.ValueToPixel(knob.Option.Value, _bounds);
            // While dragging, the knob follows the finger directly. Otherwise it animates from its
            // current Y to the target over 180 ms in 16 ms steps.
            if (IsScrolling)
            {
                knob.SetPosition(knob.Position.X, pixelValue);
            }
            else
            {
                new Animation((progress) => {
                    knob.SetPosition(knob.Position.X, (float)progress);
                }, knob.Position.Y, pixelValue, Easing.Linear).Commit(this, KnobAnimationKey + i, rate: 16, length: 180, easing: Easing.Linear);
                // Only animated knobs advance the index, so the animation names depend on the
                // order of the knobs.
                i++;
            }
        }
    }

    private void CreateKnobs(RectF bounds)
    {
        if (Options == null)
        {
            return;
        }

        // With a width of 400 and 5 options the offset is 20 and the start is 400/6 - 20 ≈ 46.67.
        // The spacing is (400 - 93.33)/4 ≈ 76.67, giving symmetric knobs at 46.67, 123.33, 200,
        // 276.67 and 353.33.
        var sideAbsOffsetScreenWidth = _bounds.Width * SideAbsOffsetScreenWidthFactor;
        var optionsCount = Options.Count;

        double absoluteCircleStartX = _bounds.Width / (optionsCount + 1) - sideAbsOffsetScreenWidth;
        var absoluteCircleSpacing = (_bounds.Width - (absoluteCircleStartX * 2)) / (optionsCount - 1);

        for (var index = 0; index < optionsCount; index++)
        {
            var option = Options[index];
            var circleX = (float)(absoluteCircleStartX + (absoluteCircleSpacing * index));
            // Newly built knobs always take the snapped height, whatever SnapToValue is.
            var circleY = option.FrequencyRange.ValueToSnappedPixel(option.Value, bounds);

            var position = new PointF(circleX, circleY);

            // The knob gets the current ThumbSize and TouchHandicap, which is why changing them
            // goes through Redraw.
            var knob = new Knob(option, position, ThumbSize, TouchHandicap);

            _knobs.Add(knob);
        }
    }

    private void OnDragStarted(object? sender, TouchEventArgs touchEventArgs)
    {
        // Multi-touch gestures are ignored.
        if (touchEventArgs.Touches is not { Length: 1 }) return;
        var point = touchEventArgs.Touches[0];

        foreach (var knob in _knobs)
        {
            var touched = knob.IsKnobTouched(point);

            // The first knob hit in Options order is taken, so only one knob is ever marked as
            // touched.
            if (touched)
            {
                IsScrolling = true;
                knob.MarkAsTouched();
                break;
            }
        }
    }

    private void OnDrag(object? sender, TouchEventArgs touchEventArgs)
    {
        if (touchEventArgs.Touches is not { Length: 1 }) return;
        var point = touchEventArgs.Touches[0];

        var knob = _knobs.Find(x => x.Touched);
        // The finger's Y is clamped to the bounds and converted back to a value. Setting the value
        // fires that option's subscription, which moves the knob directly because IsScrolling is
        // true.
        if (knob is { Position.Y: { } y } && y >= _bounds.Top && y <= _bounds.Bottom)
        {
            var clampedY = Math.Clamp(point.Y, _bounds.Top, _bounds.Bottom);
            knob.Option.Value = clampedY.PixelToValue(knob.Option.FrequencyRange, _bounds);
        }
    }

    private void OnDragEnded(object? sender, TouchEventArgs touchEventArgs)
    {
        // The command runs once per drag that ends with a touched knob, with a null parameter.
        var knob = _knobs.Find(x => x.Touched);
        if (knob != null)
        {
            knob.MarkAsNotTouched();
            EqualiserValueSelectedCommand?.Execute(null);
        }

        // Reset even when no knob was touched, so later value changes animate again.
        IsScrolling = false;
    }

    private CompositeDisposable? _optionsComposite;

    private RectF _bounds;
}

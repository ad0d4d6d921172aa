/*
 * Draws a chart onto a GraphicsView, with this class registered as its drawable. Draw reads the
 * bound data chunks and keeps the render points near the current fractional scroll position. It
 * lets the Y and X axis drawers lay out the axes and passes the actual plotting to the subclass
 * through DrawChart. Horizontal pans move that position, snap it to a whole period on release and
 * report the direction through ChangePeriodCommand. Position, chart type and top value change
 * through animations that update fields and call Redraw on each frame. Theme and size-change
 * subscriptions made in the constructor are released by Dispose.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Bindables.Maui;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;
using Syrora.OneApp.Lib.UI.Core.Enums;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;

public abstract partial class Chart : Grid, IDrawable, IDisposable
{
    #region [Devents]

    /// <summary>
    /// Both subscriptions only trigger Redraw; Dispose releases them, and the null-conditional
    /// calls there cover the theme one never being created.
    /// </summary>
    IDisposable _themeChangeSubscription;
    IDisposable _graphicsViewSizeChangeSubscription;

    #endregion

    #region [Internal property]

    [BindableProperty(typeof(IEnumerable<DataChunk>), OnPropertyChanged = nameof(OnDataChunksPropertyChanged))]
    public static readonly BindableProperty DataChunksProperty;

    [BindableProperty(typeof(int), OnPropertyChanged = nameof(OnPositionPropertyChanged))]
    public static readonly BindableProperty PositionProperty;

    [BindableProperty(typeof(ChartType), OnPropertyChanged = nameof(OnChartTypePropertyChanged))]
    public static readonly BindableProperty ChartTypeProperty;

    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty ChangePeriodCommandProperty;

    [BindableProperty(typeof(bool), BindingMode = BindingMode.OneWayToSource)]
    public static readonly BindableProperty IsInteractingProperty;

    [BindableProperty(typeof(YAxisDrawer))]
    public static readonly BindableProperty YAxisDrawerProperty;

    [BindableProperty(typeof(XAxisDrawer))]
    public static readonly BindableProperty XAxisDrawerProperty;

    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty DrawingEndedCommandProperty;

    [BindableProperty(typeof(bool))]
    public static readonly BindableProperty CanSwipeRightProperty;

    #endregion

    #region [Ctor]

    protected Chart()
    {
        InitializeComponent();
        if (Application.Current != null)
        {
            _themeChangeSubscription = Observable.FromEventPattern<AppThemeChangedEventArgs>(
                        ev => Application.Current.RequestedThemeChanged += ev,
                        ev => Application.Current.RequestedThemeChanged -= ev)
                    .Do(_ => Redraw())
                    .Subscribe();
        }

        _graphicsViewSizeChangeSubscription = Observable
            .FromEventPattern(ev => GraphicsView.SizeChanged += ev, ev => GraphicsView.SizeChanged -= ev)
            .Do(_ => Redraw())
            .Subscribe();

        // Assigning the drawable routes the GraphicsView's paint requests to Draw.
        GraphicsView.Drawable = this;
    }

    #endregion

    #region [Public methods]

    /// <summary>
    /// Called at the end of Draw; xPosition is the fractional scroll position, and topValue is the
    /// animated displayed maximum, not the latest target.
    /// </summary>
    protected abstract void DrawChart(
        ICanvas canvas,
        SizeF canvasSize,
        RectF bounds,
        ChartType chartType,
        DateRangeType dateRangeType,
        List<RenderPoint> renderPoints,
        float xPosition,
        float topValue);

    #endregion

    #region [Bindable properties changed event]

    static void OnDataChunksPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is Chart chart)
            chart.Redraw();
    }

    /// <summary>
    /// _lastPosition is set after the animation starts, so later swipe endings compare against the
    /// bound value.
    /// </summary>
    static void OnPositionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not Chart chart || newValue is not int intVal)
            return;

        chart.ChangeAndAnimatePosition(intVal);
        chart._lastPosition = intVal;
    }

    static void OnChartTypePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is Chart chart)
            chart.ChangeAndAnimateChartType((ChartType)newValue);
    }

    #endregion

    #region [Fields]

    /// <summary>
    /// Fractional scroll position in pages, where one page is one GraphicsView width.
    /// </summary>
    float _position;

    /// <summary>
    /// Last settled whole position, used to detect a period change and to limit forward swipes.
    /// </summary>
    int _lastPosition;

    const string PositionAnimationKey = "ChartPositionAnimation";
    const string DisappearAnimationKey = "ChartDisappearAnimationKey";
    const string AppearAnimationKey = "ChartAppearAnimationKey";
    const string TopValueAnimationKey = "TopValueAnimationKey";

    bool _disposed;

    ChartType _displayedChartType;

    float _topValue;
    /// <summary>
    /// Value handed to DrawChart, animated toward _topValue.
    /// </summary>
    float _displayedTopValue = 4;
    /// <summary>
    /// While true, Draw leaves _chartBounds to the chart type animation instead of copying
    /// dirtyRect.
    /// </summary>
    bool _isChartTypeChanging;

    RectF _chartBounds;
    Animation _positionAnimation;

    double _lastTotalFingerMovedX;
    double _lastDelta;
    /// <summary>
    /// Null when no gesture is tracked; the first started gesture claims it.
    /// </summary>
    int? _currentGestureId;

    #endregion

    #region [Drawing methods]

    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        // The date range type comes from the first chunk only, and chunks of any other type are
        // skipped below.
        var dataRangeType = DataChunks?.FirstOrDefault()?.DateRangeType;
        if (YAxisDrawer == null
            || dataRangeType == null
            || GraphicsView.Width <= 0
            || GraphicsView.Height <= 0)
            return;

        // With _position 2, points whose XPosition is strictly between 1.75 and 3.25 are kept, a
        // quarter page past each edge of the visible page.
        var renderPoints = DataChunks
            .Where(x => x.DateRangeType == dataRangeType)
            .SelectMany(x => x.GetRenderPoints())
            .Where(x => x.XPosition > _position - 0.25f && x.XPosition < _position + 1.25f)
            .ToList();

        if (!_isChartTypeChanging)
            _chartBounds = dirtyRect;

        // The Y axis drawer reports the top value for the kept points, which becomes the animation
        // target below.
        YAxisDrawer.Redraw(YAxisLayout, renderPoints, _displayedChartType, dataRangeType.Value, GraphicsView.Height, out var topValue);

        XAxisDrawer?.Draw(XAxisLayout, renderPoints, _position, dataRangeType.Value);

        SetAndAnimateTopValue(topValue);
        DrawChart(canvas, dirtyRect.Size, _chartBounds, _displayedChartType, dataRangeType.Value, renderPoints, _position, _displayedTopValue);

        // Runs after every draw, including each animation frame.
        DrawingEndedCommand?.Execute(null);
    }

    #endregion

    #region [PanGestureRecognizer methods]

    void OnPanUpdated(object sender, PanUpdatedEventArgs e)
    {
        switch (e.StatusType)
        {
            case GestureStatus.Started:
                OnMoveStarted(e.GestureId);
                break;
            case GestureStatus.Running:
                OnMove(e.GestureId, e.TotalX);
                break;
            case GestureStatus.Completed:
            case GestureStatus.Canceled:
                OnMoveEnded(e.GestureId);
                break;
        }
    }

    void OnMoveStarted(int gestureId)
    {
        // A second concurrent gesture does not replace the tracked id, so its Running and
        // Completed events are ignored.
        _currentGestureId ??= gestureId;
        _lastTotalFingerMovedX = 0;

        IsInteracting = true;
    }

    void OnMove(int gestureId, double totalX)
    {
        if (gestureId != _currentGestureId)
            return;

        // TotalX is cumulative since the gesture started, so only the change since the previous
        // event is applied.
        var delta = totalX - _lastTotalFingerMovedX;
        _lastTotalFingerMovedX = totalX;

        // The pixel change is scaled so a drag of the full view width moves one page; dragging
        // right lowers the position.
        _position -= (float)delta.MapToRange(0, GraphicsView.Width, 0, 1);

        _lastDelta = delta;
        Redraw();
    }

    void OnMoveEnded(int gestureId)
    {
        if (gestureId != _currentGestureId)
            return;

        // The last frame's delta acts as a flick test: position 2.6 after a fast rightward frame
        // (delta 15) rounds down to 2, while a slow release rounds to the nearest, 3.
        var startRounding = _lastDelta switch
        {
            > 10 => MidpointRounding.ToNegativeInfinity,
            < -10 => MidpointRounding.ToPositiveInfinity,
            _ => MidpointRounding.ToEven
        };

        var destination = (float)Math.Round(_position, 0, startRounding);

        // When swiping right is disallowed, a forward destination snaps back to the last settled
        // position.
        if (destination > _lastPosition && CanSwipeRight == false)
            destination = _lastPosition;

        ChangeAndAnimatePosition(destination);

        var currentPosition = SafeFloatToInt(destination);
        if (currentPosition != _lastPosition)
        {
            // Only the direction is passed, even if the drag crossed several whole positions.
            var orientation = currentPosition > _lastPosition
                ? 1
                : -1;
            ChangePeriodCommand?.Execute(orientation);
        }

        _lastPosition = currentPosition;
        _currentGestureId = null;
        IsInteracting = false;
    }

    #endregion

    #region [Animation methods]

    /// <summary>
    /// The chart's top edge slides down to 30 above the bottom, the type swaps at the midpoint,
    /// then the edge slides back to 0, 150 ms each way.
    /// </summary>
    void ChangeAndAnimateChartType(ChartType chartType)
    {
        _isChartTypeChanging = true;

        void Update(double y)
        {
            _chartBounds = new RectF(0, (float)y, (float)GraphicsView.Width, (float)(GraphicsView.Height - y));
            Redraw();
        }

        void Center()
        {
            _displayedChartType = chartType;
            Redraw();
        }

        void End()
        {
            _isChartTypeChanging = false;
            Redraw();
        }

        FadeOutInAnimation(_chartBounds.Y, _chartBounds.Height - 30, 0, Update, Center, End);
    }

    void FadeOutInAnimation(double startValue, double centerValue, double endValue, Action<double> Update, Action Center, Action End)
    {
        new Animation(Update, startValue, centerValue)
            .Commit(this, DisappearAnimationKey, 16, 150, Easing.Linear, (_, _) =>
            {
                Center();
                // The second half is started from the first animation's finished callback, posted
                // to the main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                    new Animation(Update, centerValue, endValue)
                        .Commit(this, AppearAnimationKey, 16, 150, Easing.Linear, (_, _) => End()));
            });
    }

    void SetAndAnimateTopValue(float? newTopValue)
    {
        // The comparison uses the target, not the displayed value; each animated frame calls Draw
        // again with the same top value, and this check keeps it from restarting the animation.
        if (newTopValue == null
            || Math.Abs(_topValue - newTopValue.Value) < 0.01f)
            return;

        new Animation(x =>
            {
                _displayedTopValue = (float)x;
                Redraw();
            }, _displayedTopValue, newTopValue.Value, Easing.Linear)
            .Commit(this, TopValueAnimationKey, 16, 180, Easing.Linear);
        _topValue = newTopValue.Value;
    }

    void ChangeAndAnimatePosition(float destination)
    {
        // Stopping the running animation keeps a single animation writing _position.
        _positionAnimation?.Pause();
        _positionAnimation?.Dispose();
        // The new animation starts from the current, possibly mid-animation, position, so motion
        // continues without a jump.
        _positionAnimation = new Animation(x =>
        {
            _position = (float)x;
            Redraw();
        }, _position, destination, Easing.Linear);

        _positionAnimation.Commit(this, PositionAnimationKey, 16, 180, Easing.Linear);
    }

    /// <summary>
    /// The 0.01 nudge away from zero turns 2.999 into 3 and -2.999 into -3, where plain truncation
    /// would give 2 and -2.
    /// </summary>
    static int SafeFloatToInt(float value)
    {
        return value >= 0
            ? (int)(value + 0.01)
            : (int)(value - 0.01);
    }

    #endregion

    #region [Dispose implementation]

    protected virtual void Dispose(bool disposing)
    {
        // Repeated calls are no-ops once the flag is set.
        if (_disposed)
            return;

        if (disposing)
        {
            _themeChangeSubscription?.Dispose();
            _graphicsViewSizeChangeSubscription?.Dispose();
            _positionAnimation?.Dispose();
        }

        _disposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    #endregion
}

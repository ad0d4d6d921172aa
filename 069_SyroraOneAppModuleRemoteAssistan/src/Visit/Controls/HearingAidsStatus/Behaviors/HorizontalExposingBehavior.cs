/*
 * Slides the attached view horizontally so that only a chosen fraction of its width stays in view,
 * and hides the view once it is fully out. Expose animates at once and stops any pending delayed
 * request. ExposeAfterDelay stores its fraction and restarts a one-shot timer, whose Elapsed
 * handler calls Expose with that fraction. Attaching moves the view to the current fraction
 * without animation, creates the timer and listens for size changes, which repeat that move.
 * Detaching closes the timer and unsubscribes.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Microsoft.Maui.Controls;
using System;
using System.Timers;
using Timer = System.Timers.Timer;
using Microsoft.Maui.ApplicationModel;
using Math = System.Math;


namespace Syrora.OneApp.Module.RemoteAssistance.UI.Visit.Controls.HearingAidsStatus.Behaviors;

public class HorizontalExposingBehavior : Behavior<View>
{
    private const uint _animationDuration = 270;
    private Timer? _visibilityTimer;
    /// <summary>
    /// This is the fraction of the width to show: 1 keeps the view at its rest position and 0
    /// slides it fully out.
    /// </summary>
    private float _exposedPart;
    private float _exposePartAfterDelay;
    private View? _element;
    private double _previousWidth;
    private double _previousHeight;
    
    public Side Side { get; set; }

    public void Expose(float exposedPart)
    {
        _exposedPart = exposedPart;

        StopTimer();
        ExecuteExpose(exposedPart, _animationDuration);
    }

    public void ExposeAfterDelay(float exposedPart, uint time)
    {
        _exposePartAfterDelay = exposedPart;
        // Before the behavior is attached the timer is null, so the delayed request is dropped.
        RestartTimer(time);
    }

    protected override void OnAttachedTo(View bindable)
    {
        _element = bindable;
        _previousWidth = _element.Width;
        _previousHeight = _element.Height;
        _element.SizeChanged += OnSizeChanged;

        ExecuteExpose(_exposedPart, 0);

        SetupTimer();
    }

    protected override void OnDetachingFrom(View bindable)
    {
        DisposeTimer();

        if (_element is not null)
        {
            _element.SizeChanged -= OnSizeChanged;
        }
    }
    
    private void ExecuteExpose(float exposedPart, uint animationDuration)
    {
        // Width is unknown until layout, so the move is skipped here; the later size change
        // applies it.
        if (_element is null || _element.Width <= 0)
        {
            return;
        }

        double destinationX = GetDestinationXCoordinate(_element, exposedPart);

        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            _element!.IsVisible = true;
            await _element.TranslateTo(destinationX, 0, animationDuration);
            // This reads the field rather than the parameter, so the view stays visible if a newer
            // Expose raised the fraction during the animation.
            if (_exposedPart <= 0)
            {
                _element.IsVisible = false;
            }
        });
    }

    private void SetupTimer()
    {
        _visibilityTimer = new Timer();
        _visibilityTimer.Elapsed += (Object? _, ElapsedEventArgs _) => Expose(_exposePartAfterDelay);
        _visibilityTimer.AutoReset = false;
    }

    private void StopTimer()
    {
        _visibilityTimer?.Stop();
    }

    private void RestartTimer(uint time)
    {
        if (_visibilityTimer is null)
        {
            return;
        }

        _visibilityTimer.Stop();
        _visibilityTimer.Interval = time;
        _visibilityTimer.Start();
    }

    private void DisposeTimer()
    {
        _visibilityTimer?.Close();
        _visibilityTimer = null;
    }
    
    private void OnSizeChanged(object? sender, EventArgs __)
    {
        // Zero sizes and changes smaller than 0.1 in both dimensions from the stored size are
        // ignored.
        if (sender is not VisualElement element ||
            element.Height <= 0 ||
            element.Width <= 0 ||
            (Math.Abs(_previousHeight - element.Height) < 0.1 &&
             Math.Abs(_previousWidth - element.Width) < 0.1))
        {
            return;
        }
        ExecuteExpose(_exposedPart, 0);
    }
    
    private double GetDestinationXCoordinate(VisualElement element, float exposedPart)
    {
        int side = Side == Side.Left ? 1 : -1;
        // Example: with width 99 and exposedPart 0.25, this gives 100 × 0.75 = 75 for Left and -75
        // for Right; exposedPart 0 shifts the view one unit beyond its width.
        return (element.Width + 1) * (1 - exposedPart) * side;
    }
}

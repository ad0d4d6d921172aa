/*
 * Turns touches reported by a TouchHandler on the attached view into tap and long-press commands.
 * Each touch is raised again through ElementTouched, unless the view is disabled or
 * input-transparent. When long press is enabled, a press starts a timer. If the timer elapses
 * first, a LongPressed event, haptic feedback and the long-press command run on the main thread,
 * and the later release runs no tap. A release runs the tap command only if the command bindings
 * are unchanged since the press.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using System.Windows.Input;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Touch;

public sealed partial class TouchBehavior : Behavior<View>
{
    /// <summary>
    /// Milliseconds a press must last before the long press fires.
    /// </summary>
    private const int LongPressDuration = 400;

    public event EventHandler<TouchedEventArgs> ElementTouched;

    private TouchHandler? _touchHandler;

    protected override void OnAttachedTo(View bindable)
    {
        base.OnAttachedTo(bindable);

        _touchHandler = new TouchHandler(bindable);
        _touchHandler.ElementTouched += TouchHandlerOnElementTouched;
    }

    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty TapCommandProperty;

    [BindableProperty(typeof(object))]
    public static readonly BindableProperty TapCommandParameterProperty;

    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty LongPressCommandProperty;

    [BindableProperty(typeof(object))]
    public static readonly BindableProperty LongPressCommandParameterProperty;

    [BindableProperty(typeof(bool))]
    public static readonly BindableProperty IsLongPressEnabledProperty;

    /// <summary>
    /// Hash of the command bindings, taken at press. A different hash at release turns the release
    /// into a cancel.
    /// </summary>
    private int _commandsWhenGestureStarts = 0;

    private int CommandsHash => HashCode.Combine(TapCommand, TapCommandParameter, LongPressCommand,
        LongPressCommandParameter, IsLongPressEnabled);
    private void TouchHandlerOnElementTouched(object? sender, TouchedEventArgs e)
    {
        if (e.TouchedElement is View { IsEnabled: false } or View { InputTransparent: true })
        {
            return;
        }
        
        ElementTouched?.Invoke(sender, e);

        switch (e.TouchType)
        {
            case TouchType.Pressed:
                _commandsWhenGestureStarts = CommandsHash;
                DispatchTouchStart(sender, e);
                break;
            case TouchType.Released:
                if (_commandsWhenGestureStarts == CommandsHash)
                {
                    DispatchTouchEnd(sender, e);
                }
                else
                {
                    DispatchTouchCancel();
                }
                break;
            case TouchType.Cancelled:
                DispatchTouchCancel();
                break;
        }
    }

    private void DispatchTouchCancel()
    {
        _longPressCancellationSource?.Cancel();
        _longPressCancellationSource = null;
    }

    private void DispatchTouchEnd(object? sender, TouchedEventArgs e)
    {
        _longPressCancellationSource?.Cancel();
        // A source that is still set means the timer had not fired, because ExecuteLongPress
        // clears it after the delay. So a press shorter than 400 ms, or any press with long press
        // disabled, runs the tap.
        if (!IsLongPressEnabled || _longPressCancellationSource != null)
        {
            TapCommand.SafeExecute(TapCommandParameter);
            _longPressCancellationSource = null;
        }
    }

    private void DispatchTouchStart(object? sender, TouchedEventArgs e)
    {
        if (IsLongPressEnabled)
        {
            _longPressCancellationSource = new CancellationTokenSource();
            // Not awaited, so the press handler returns at once while the delay runs.
            ExecuteLongPress(sender, e, _longPressCancellationSource.Token);
        }
    }

    private async Task ExecuteLongPress(object? sender, TouchedEventArgs e, CancellationToken token)
    {
        try
        {
            // Cancelling the token during the delay throws OperationCanceledException, which is
            // caught below, so nothing runs.
            await Task.Delay(LongPressDuration, token).ConfigureAwait(false);
            _longPressCancellationSource = null;
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                ElementTouched?.Invoke(sender, new(e.TouchedElement, TouchType.LongPressed, e.GetPosition));
                HapticFeedback.Default.Perform(HapticFeedbackType.LongPress);
                LongPressCommand.SafeExecute(LongPressCommandParameter);
            }).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
        }
    }

    private CancellationTokenSource? _longPressCancellationSource;
    protected override void OnDetachingFrom(View bindable)
    {
        if (_touchHandler == null)
        {
            return;
        }

        // Unsubscribing before disposing stops further touches from reaching this behavior.
        _touchHandler.ElementTouched -= TouchHandlerOnElementTouched;
        _touchHandler.Dispose();
        _touchHandler = null;

        base.OnDetachingFrom(bindable);
    }
}

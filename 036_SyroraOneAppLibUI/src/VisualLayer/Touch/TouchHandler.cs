using Android.Runtime;
using Android.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using Debug = System.Diagnostics.Debug;
using View = Android.Views.View;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Touch;

internal sealed class TouchHandler : IDisposable
{
    /// <summary>
    /// A weak event manager keeps subscribers from being held alive by this handler.
    /// </summary>
    private readonly WeakEventManager _weakEventManager = new();

    private bool _isCanceled;
    private Microsoft.Maui.Controls.View? _view;
    public event EventHandler<TouchedEventArgs>? ElementTouched
    {
        add => _weakEventManager.AddEventHandler(value);
        remove => _weakEventManager.RemoveEventHandler(value);
    }

    public TouchHandler(Microsoft.Maui.Controls.View element)
    {
        _view = element;
        _view.HandlerChanged += ChildOnHandlerChanged;
        _view.HandlerChanging += ChildOnHandlerChanging;
    }

    public void Dispose()
    {
        if (_view != null)
        {
            _view.HandlerChanged -= ChildOnHandlerChanged;
            _view.HandlerChanging -= ChildOnHandlerChanging;
        }

        _view = null;
    }

    private void ChildOnHandlerChanging(object? sender, HandlerChangingEventArgs e)
    {
        ChangingHandler(sender, e);
    }

    private void ChildOnHandlerChanged(object? sender, EventArgs e)
    {
        ChangedHandler(sender, e);
    }

    private void ChangingHandler(object? sender, HandlerChangingEventArgs e)
    {
        // The native listener is detached from the old platform view here. The Changed handler
        // then attaches it to the new one, so a view is never subscribed twice.
        if (e.OldHandler?.PlatformView is View oldView) oldView.Touch -= NativeViewOnTouch;
    }

    private void ChangedHandler(object? sender, EventArgs e)
    {
        if (sender is Element { Handler.PlatformView: View nativeView }) nativeView.Touch += NativeViewOnTouch;
    }

    [Preserve]
    private void NativeViewOnTouch(object? sender, View.TouchEventArgs e)
    {
        if (sender is not View senderView || e.Event is not { } motionEvent)
            return;

        // Ensure it is a single touch, Multi touch is not supported
        if (motionEvent.PointerCount > 0 && motionEvent.GetPointerId(0) > 0)
        {
            e.Handled = true;
            return;
        }

        // The position is computed only when a subscriber calls the function with a target
        // element.
        var getPosition = CreateGetPosition(senderView, _view, motionEvent);
        switch (motionEvent.ActionMasked)
        {
            case MotionEventActions.Down:
            case MotionEventActions.PointerDown:
                HandleDown(getPosition);
                break;
            case MotionEventActions.Up:
            case MotionEventActions.PointerUp:
                HandleUp(getPosition);
                break;
            case MotionEventActions.Cancel:
                HandleCancelled(getPosition);
                break;
            case MotionEventActions.Move:
                HandleMove(senderView, motionEvent, getPosition);
                break;
            default:
                // Other actions leave Handled unchanged and report nothing.
                return;
        }
    }

    private static Func<IElement, Point?> CreateGetPosition(View nativeView, Microsoft.Maui.Controls.View? view, MotionEvent motionEvent)
    {
        Func<IElement, Point?> getPosition = relativeTo =>
        {
            // Density falls back to 1 when there is no context or metrics, which leaves the pixels
            // unscaled.
            var density = nativeView.Context?.Resources?.DisplayMetrics?.Density ?? 1;

            var nativeX = motionEvent.GetX();
            var nativeY = motionEvent.GetY();

            if (relativeTo != null && !Equals(relativeTo, view))
            {
                // This accounts for the coordinates local to the parent ViewGroup
                // but because Xamarin treats ScrollView as special it will short-circuit
                // nicely once it encounters a ScrollView
                //
                // The actual ComputeRelativeOffset returns a Matrix, which can be a scale transformation
                // but here I assume its going to be OK to assume it will just be a translation
                //
                // By not using ComputeRelativeOffset, which walks *all* the way back up the hierarchy
                // we bound the updates to just the immediate parent

                var nativeView2 = relativeTo.Handler?.PlatformView as View;
                if (nativeView2 != null)
                {
                    // This subtracts the target's offset within its own parent only, not its full
                    // chain of ancestors.
                    nativeX -= nativeView2.GetX();
                    nativeY -= nativeView2.GetY();
                }
            }

            // Dividing by density converts pixels to device-independent units. For example, 300 px
            // at density 2.5 gives 120.
            nativeX /= density;
            nativeY /= density;

            return new Point(nativeX, nativeY);
        };

        return getPosition;
    }

    private void HandleDown(Func<IElement, Point?> getPosition)
    {
        _isCanceled = false;

        if (_view != null)
        {
            FireEvent(_view, TouchType.Pressed, getPosition);
        }
    }

    private void HandleCancelled(Func<IElement, Point?> getPosition)
    {
        _isCanceled = true;

        if (_view != null)
        {
            FireEvent(_view, TouchType.Cancelled, getPosition);
        }
    }

    private void HandleUp(Func<IElement, Point?> getPosition)
    {
        // A touch that already slid off the element or was cancelled ends here without a Released
        // event.
        if (_isCanceled)
            return;

        if (_view != null)
        {
            // Setting the flag after a release makes later Up or Move events of the same gesture
            // do nothing until the next Down resets it.
            _isCanceled = true;
            FireEvent(_view, TouchType.Released, getPosition);
        }
    }

    private void HandleMove(View senderView, MotionEvent motionEvent, Func<IElement, Point?> getPosition)
    {
        if (_isCanceled || _view == null)
            return;

        // Coordinates relative to the view receiving the event
        var actionIndex = motionEvent.ActionIndex;
        var x = (int)motionEvent.GetX(actionIndex);
        var y = (int)motionEvent.GetY(actionIndex);

        if (IsTouchInside(senderView, x, y))
            return;

        _isCanceled = true;
        FireEvent(_view, TouchType.Cancelled, getPosition);
    }

    /// <summary>
    /// The internal logic for <see cref="Microsoft.Maui.Controls.Button"/> has an issue in detecting when a user is no longer touching the button and lifts his finger
    /// when the button is disabled. As done in TouchEffect we can use this method to determine weather the touch should be counted as a Cancel event
    /// </summary>
    /// <remarks>
    /// The reason for the issue is that the internal logic for buttons involves a Touch listener which as the moment the element gets disabled
    /// will be removed and thus no longer receive events.
    /// </remarks>
    private bool IsTouchInside(View view, int x, int y)
    {
        var location = new int[2];
        try
        {
            view.GetLocationOnScreen(location);
        }
        catch (ObjectDisposedException e)
        {
            Debug.WriteLine(e.Message);
            // A disposed view counts as outside, so the move turns into a Cancelled event.
            return false;
        }

        var viewScreenArea = new Rect(location[0], location[1], view.Width, view.Height);
        // The touch coordinates are local to the view, so the view's screen origin is added before
        // testing against its screen rectangle. For example, a 50x40 view at (100,200) touched at
        // (10,5) tests (110,205), which is inside.
        var addition = new Point(location[0] + x, location[1] + y);
        return viewScreenArea.Contains(addition);
    }

    private void FireEvent(IElement element, TouchType touchType, Func<IElement, Point?> getPosition)
    {
        // Input-transparent elements report nothing, but the cancel flag is still updated by the
        // callers.
        if (_view == null || _view.InputTransparent)
            return;

        _weakEventManager.HandleEvent(this, new TouchedEventArgs(element, touchType, getPosition), nameof(ElementTouched));
    }
}

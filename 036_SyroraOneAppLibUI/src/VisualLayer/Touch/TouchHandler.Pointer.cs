/*
 * Turns the view's pointer press, release and exit callbacks into one ElementTouched stream of
 * Pressed, Released and Cancelled touches. The _isCanceled flag tracks whether a press is open:
 * only a press opens it, and the first release or exit closes it, so each press brings at most one
 * closing event. Dispose detaches the recognizer and clears the view, after which nothing is
 * raised.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Touch;

/// <summary>
/// Touch source off Android (the Android one listens to the native view, TouchHandler.cs): the
/// view's pointer gestures. Press gives Pressed, release gives Released, leaving the view while
/// pressed gives Cancelled (and the release after it nothing).
/// </summary>
internal sealed class TouchHandler : IDisposable
{
    private readonly WeakEventManager _weakEventManager = new();
    private readonly PointerGestureRecognizer _pointer = new();
    /// <summary>
    /// Starts true, so a release or exit with no press before it is ignored.
    /// </summary>
    private bool _isCanceled = true;
    private Microsoft.Maui.Controls.View? _view;

    /// <summary>
    /// Handlers are held weakly, so a subscription alone does not keep the subscriber alive.
    /// </summary>
    public event EventHandler<TouchedEventArgs>? ElementTouched
    {
        add => _weakEventManager.AddEventHandler(value);
        remove => _weakEventManager.RemoveEventHandler(value);
    }

    public TouchHandler(Microsoft.Maui.Controls.View element)
    {
        _view = element;
        _pointer.PointerPressed += OnPressed;
        _pointer.PointerReleased += OnReleased;
        _pointer.PointerExited += OnExited;
        _view.GestureRecognizers.Add(_pointer);
    }

    public void Dispose()
    {
        _view?.GestureRecognizers.Remove(_pointer);
        _pointer.PointerPressed -= OnPressed;
        _pointer.PointerReleased -= OnReleased;
        _pointer.PointerExited -= OnExited;
        _view = null;
    }

    private void OnPressed(object? sender, PointerEventArgs e)
    {
        _isCanceled = false;
        Fire(TouchType.Pressed, e);
    }

    private void OnReleased(object? sender, PointerEventArgs e)
    {
        if (_isCanceled)
            return;
        _isCanceled = true;
        Fire(TouchType.Released, e);
    }

    private void OnExited(object? sender, PointerEventArgs e)
    {
        if (_isCanceled)
            return;
        _isCanceled = true;
        Fire(TouchType.Cancelled, e);
    }

    private void Fire(TouchType touchType, PointerEventArgs e)
    {
        // Drops callbacks that arrive after Dispose has cleared the view.
        if (_view == null)
            return;
        // The position is worked out only when a subscriber asks for it, relative to the element
        // it passes; a target that is not an Element is passed on as null.
        Func<IElement, Point?> getPosition = relativeTo => e.GetPosition(relativeTo as Element);
        _weakEventManager.HandleEvent(this, new TouchedEventArgs(_view, touchType, getPosition), nameof(ElementTouched));
    }
}

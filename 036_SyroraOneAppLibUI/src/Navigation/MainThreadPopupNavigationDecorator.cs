/*
 * Wraps another IPopupNavigation so that pushing, popping and removing popups always run on the
 * main thread, each call returning a task that finishes with the wrapped operation. PopupStack and
 * the four navigation events pass straight through to the wrapped instance without any thread
 * switch.
 */
using Microsoft.Maui.ApplicationModel;
using Mopups.Events;
using Mopups.Interfaces;
using Mopups.Pages;

namespace Syrora.OneApp.Lib.UI.Navigation;

internal class MainThreadPopupNavigationDecorator : IPopupNavigation
{
    private readonly IPopupNavigation _popupNavigation;
    public MainThreadPopupNavigationDecorator(IPopupNavigation popupNavigation)
    {
        _popupNavigation = popupNavigation;
    }
        
    public Task PushAsync(PopupPage page, bool animate = true)
    {
        // The Func<Task> overload awaits the inner push, so an exception from it surfaces in the
        // returned task.
        return MainThread.InvokeOnMainThreadAsync(() => _popupNavigation.PushAsync(page, animate));
    }

    public Task PopAsync(bool animate = true)
    {
        return MainThread.InvokeOnMainThreadAsync(() => _popupNavigation.PopAsync(animate));
    }

    public Task PopAllAsync(bool animate = true)
    {
        return MainThread.InvokeOnMainThreadAsync(() => _popupNavigation.PopAllAsync(animate));
    }

    public Task RemovePageAsync(PopupPage page, bool animate = true)
    {
        return MainThread.InvokeOnMainThreadAsync(() => _popupNavigation.RemovePageAsync(page, animate));
    }

    /// <summary>
    /// Read on the caller's thread, not marshalled like the methods above.
    /// </summary>
    public IReadOnlyList<PopupPage> PopupStack => _popupNavigation.PopupStack;


    /// <summary>
    /// Handlers attach to the wrapped instance's event, so that instance raises them, and removal
    /// must pass the same delegate that was added.
    /// </summary>
    public event EventHandler<PopupNavigationEventArgs> Pushing
    {
        add => _popupNavigation.Pushing += value;
        remove => _popupNavigation.Pushing -= value;
    }
    public event EventHandler<PopupNavigationEventArgs> Pushed
    {
        add => _popupNavigation.Pushed += value;
        remove => _popupNavigation.Pushed -= value;
    }

    public event EventHandler<PopupNavigationEventArgs> Popping
    {
        add => _popupNavigation.Popping += value;
        remove => _popupNavigation.Popping -= value;
    }
    public event EventHandler<PopupNavigationEventArgs> Popped {
        add => _popupNavigation.Popped += value;
        remove => _popupNavigation.Popped -= value;
    }
}

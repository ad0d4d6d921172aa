/*
 * Shows alert and prompt dialogs on the topmost page, queued through the navigation queue and run
 * on the main thread. The target is the newest Mopups popup when one is open, otherwise the first
 * window's page. With no page, an alert yields false and a prompt yields an empty string.
 */
using Syrora.OneApp.Lib.InternalFramework.Synchronization;
using Syrora.OneApp.Lib.MobileDevice.Contracts.MauiPopups;
using Mopups.Pages;
using Mopups.Services;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.MauiPopups;

public sealed class MauiPopupsService : IMauiPopupsService
{
    private INavigationQueue _navigationQueue;

    public MauiPopupsService(INavigationQueue navigationQueue)
    {
        _navigationQueue = navigationQueue;
    }

    public Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel)
    {
        return _navigationQueue.ExecuteAsync(() =>
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                var currentPage = GetSourcePage();
                return currentPage?.DisplayAlert(title, message, accept, cancel) ?? Task.FromResult(false);
            }));
    }

    public Task<string?> DisplayPromptAsync(
        string title,
        string message,
        string accept,
        string cancel,
        string? placeholder = null
    )
    {
        return _navigationQueue.ExecuteAsync(() =>
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                var currentPage = GetSourcePage();
                // -1 fills MAUI's maxLength argument, meaning no length limit.
                return currentPage?.DisplayPromptAsync(title, message, accept, cancel, placeholder, -1) 
                    ?? Task.FromResult<string?>(string.Empty);
            }));
    }

    private static Page? GetSourcePage()
    {
        // PopupStack[^1] is the most recently pushed popup, so dialogs appear above any open
        // popups.
        var modalSourcePage = MopupService.Instance.PopupStack.Count > 0
            ? MopupService.Instance.PopupStack[^1]
            : Application.Current?.Windows[0].Page;
        return modalSourcePage;
    }
}

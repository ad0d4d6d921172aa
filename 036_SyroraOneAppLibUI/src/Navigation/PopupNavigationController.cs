/*
 * Drives the popup stack in the same way NavigationController drives the page stack: tagging
 * popups, checking the tag before a pop, and firing the notifier calls around each push, pop and
 * removal. When no popup is left, the top page of the main navigation stack counts as the page
 * below, so it gets the parameter and the OnNavigatedTo call.
 */
using System.Reactive;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Mopups.Interfaces;
using Mopups.Pages;

namespace Syrora.OneApp.Lib.UI.Navigation;

internal sealed class PopupNavigationController : IPopupNavigationController
{
    private readonly IPopupNavigation _popupNavigation;
    private readonly INavigation _navigation;
    private readonly INavigationAwareNotifier _navigationAwareNotifier;

    public PopupNavigationController(IPopupNavigation popupNavigation, INavigation navigation, INavigationAwareNotifier navigationAwareNotifier)
    {
        _popupNavigation = popupNavigation;
        _navigation = navigation;
        _navigationAwareNotifier = navigationAwareNotifier;
    }

    public IReadOnlyList<PopupPage> PopupStack => _popupNavigation.PopupStack;

    public Task PopAsync(NavigationTag tag, bool animated = true)
    {
        return PopAsync(default(Unit), tag, animated);
    }

    public async Task PopAsync<T>(T parameter, NavigationTag tag, bool animated = true)
    {
        var topPage = PopupStack.LastOrDefault();
        // The static Equals handles a null top popup, so an empty popup stack returns here.
        if (!Equals(topPage?.GetNavigationTag(), tag))
        {
            return;
        }
        
        _navigationAwareNotifier.CallBeforeNavigatedFrom(topPage);
        _navigationAwareNotifier.CallBeforeRemovedFromStack(topPage);
        
        // With one popup left, the page that shows next is the top of the main navigation stack.
        var nextPage = PopupStack
            .Reverse() 
            .Skip(1)
            .Take(1).FirstOrDefault() ?? _navigation.NavigationStack.LastOrDefault();
        
        _navigationAwareNotifier.CallHandleInputParameter(nextPage, parameter);
        
        await _popupNavigation.PopAsync(animated);
        // Notifies the page chosen before the pop rather than reading the stack again.
        _navigationAwareNotifier .CallOnNavigatedTo(nextPage);
    }

    public Task PushAsync(PopupPage page, NavigationTag tag, bool animated = true)
    {
        return PushAsync(page, default(Unit), tag, animated);
    }

    public async Task PushAsync<T>(PopupPage page, T parameter, NavigationTag tag, bool animated = true)
    {
        // The page being covered is the top popup or, without one, the top main page; on two empty
        // stacks no BeforeNavigatedFrom is sent.
        var topPage = PopupStack.LastOrDefault() ?? _navigation.NavigationStack.LastOrDefault();
        if (topPage is not null)
        {
            _navigationAwareNotifier.CallBeforeNavigatedFrom(topPage);
        }

        page.AddModuleTag(tag);
        _navigationAwareNotifier.CallHandleInputParameter(page, parameter);
        
        await _popupNavigation.PushAsync(page, animated);
        _navigationAwareNotifier .CallOnNavigatedTo(page);
    }

    public async Task RemoveAllAsync(NavigationTag tag, bool animated = true)
    {
        var tagedPages = PopupStack.GetTaggedPages(tag);
        if (tagedPages.Count > 0)
        {
            // Only the topmost popup is visible, so only it gets BeforeNavigatedFrom while every
            // tagged popup gets BeforeRemovedFromStack.
            var lastPage = PopupStack[^1];
            // The list is a copy, so removing popups during the loop is allowed.
            foreach (var page in tagedPages)
            {
                if (page == lastPage)
                {
                    _navigationAwareNotifier.CallBeforeNavigatedFrom(page);
                }
                _navigationAwareNotifier.CallBeforeRemovedFromStack(page);
                await _popupNavigation.RemovePageAsync(page, animated);
            }

            // After the removals the new top popup, or the top main page, is notified once.
            var topPage = PopupStack.LastOrDefault() ?? _navigation.NavigationStack.LastOrDefault();
            _navigationAwareNotifier .CallOnNavigatedTo(topPage);
        }
    }
}

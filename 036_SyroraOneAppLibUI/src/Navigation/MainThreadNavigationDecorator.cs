/*
 * Wraps another navigation service so that every navigation call runs on the UI thread. Each
 * method passes its arguments unchanged to the wrapped service inside
 * MainThread.InvokeOnMainThreadAsync and returns a task that completes when the wrapped service's
 * task does. Code on background threads can therefore navigate without switching threads itself.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Microsoft.Maui.ApplicationModel;

namespace Syrora.OneApp.Lib.UI.Navigation;

internal sealed class MainThreadNavigationDecorator(INavigationService navigation) : INavigationService
{
    INavigationService _navigation = navigation;
    public Task ExecuteActionAsync(INavigationActionAsync navigationAction, NavigationTag tag) => MainThread.InvokeOnMainThreadAsync(() => _navigation.ExecuteActionAsync(navigationAction, tag));

    public Task ExecuteActionAsync<T>(INavigationActionAsync<T> navigationAction, NavigationTag tag, T param) => MainThread.InvokeOnMainThreadAsync(() => _navigation.ExecuteActionAsync(navigationAction, tag, param));

    public Task NavigateToAsync<TViewModel>(NavigationTag tag, bool animated = true) => MainThread.InvokeOnMainThreadAsync(() => _navigation.NavigateToAsync<TViewModel>(tag, animated));

    /// <summary>
    /// The constraint repeats the interface's, so only view models that accept a TParam parameter
    /// can be requested.
    /// </summary>
    public Task NavigateToAsync<TViewModel, TParam>(NavigationTag tag, TParam parameter)
        where TViewModel : INavigationAware<TParam> => MainThread.InvokeOnMainThreadAsync(() => _navigation.NavigateToAsync<TViewModel, TParam>(tag, parameter));

    public Task RemovePagesAsync(NavigationTag tag) => MainThread.InvokeOnMainThreadAsync(() => _navigation.RemovePagesAsync(tag));

    public Task GoBackAsync(NavigationTag tag) => MainThread.InvokeOnMainThreadAsync(() => _navigation.GoBackAsync(tag));

    public Task GoBackAsync<T>(T param, NavigationTag tag) => MainThread.InvokeOnMainThreadAsync(() => _navigation.GoBackAsync(param, tag));

    public Task GoBackToAsync<TViewModel>(NavigationTag tag) => MainThread.InvokeOnMainThreadAsync(() => _navigation.GoBackToAsync<TViewModel>(tag));
}

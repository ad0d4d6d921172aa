/*
 * Forwards every navigation request into an IAsyncQueue, so requests run as queued work instead of
 * racing each other on the stack. Each method builds its action inside the delegate, so the action
 * is only constructed when the queue runs it, and the returned task is whatever the queue returns
 * for that work.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.InternalFramework.Synchronization;
using Syrora.OneApp.Lib.UI.Navigation.Actions;

namespace Syrora.OneApp.Lib.UI.Navigation;

internal sealed class NavigationService : INavigationService, INavigationServiceTerminator, INavigationServiceCleaner
{
    private readonly IAsyncQueue _asyncQueue;

    public NavigationService(IAsyncQueue asyncQueue)
    {
        _asyncQueue = asyncQueue;
    }

    public Task NavigateToAsync<TViewModel>(NavigationTag tag, bool animated = true)
    {
        return _asyncQueue.ExecuteAsync(() =>
        {
            var action = new ViewModelNavigationAction<TViewModel>();
            return action.ExecuteAsync(tag, animated);
        });
    }

    public Task NavigateToAsync<TViewModel, TParam>(NavigationTag tag, TParam parameter) 
        where TViewModel : INavigationAware<TParam>
    {
        return _asyncQueue.ExecuteAsync(() =>
        {
            var action = new ViewModelNavigationAction<TViewModel, TParam>();
            return action.ExecuteAsync(tag, parameter);
        });
    }

    /// <summary>
    /// The only method that enqueues through ExecuteAndTerminateAsync rather than ExecuteAsync; the
    /// action it runs is the same as in the parameterised NavigateToAsync.
    /// </summary>
    public Task NavigateToAndTerminateFurtherNavigations<TViewModel, TParam>(NavigationTag tag, TParam parameter)
        where TViewModel : INavigationAware<TParam>
    {
        return _asyncQueue.ExecuteAndTerminateAsync(() =>
        {
            var action = new ViewModelNavigationAction<TViewModel, TParam>();
            return action.ExecuteAsync(tag, parameter);
        });
    }

    public Task RemovePagesAsync(NavigationTag tag)
    {
        return _asyncQueue.ExecuteAsync(() =>
        {
            var action = new RemovePagesNavigationAction();
            return action.ExecuteAsync(tag);
        });
    }

    public Task ClearNavigationStack()
    {
        // A local function with the same name as the method; the queue receives it as a method
        // group instead of a lambda.
        Task ClearNavigationStack()
        {
            var action = new ClearNavigationStackAction();
            return action.ExecuteAsync();
        }

        return _asyncQueue.ExecuteAsync(ClearNavigationStack);
    }

    public Task GoBackAsync(NavigationTag tag)
    {
        return _asyncQueue.ExecuteAsync(() =>
        {
            var action = new GoBackNavigationAction();
            return action.ExecuteAsync(tag);
        });
    }

    public Task GoBackAsync<T>(T param, NavigationTag tag)
    {
        return _asyncQueue.ExecuteAsync(() =>
        {
            var action = new GoBackNavigationAction<T>();
            return action.ExecuteAsync(tag, param);
        });
    }

    public Task GoBackToAsync<TViewModel>(NavigationTag tag)
    {
        return _asyncQueue.ExecuteAsync(() =>
        {
            var action = new GoBackToNavigationAction<TViewModel>();
            return action.ExecuteAsync(tag);
        });
    }

    /// <summary>
    /// Caller-supplied actions go through the same queue, so they are ordered with the built-in
    /// navigations.
    /// </summary>
    public Task ExecuteActionAsync(INavigationActionAsync navigationAction, NavigationTag tag)
    {
        return _asyncQueue.ExecuteAsync(() => navigationAction.ExecuteAsync(tag));
    }

    public Task ExecuteActionAsync<T>(INavigationActionAsync<T> navigationAction, NavigationTag tag, T param)
    {
        return _asyncQueue.ExecuteAsync(() => navigationAction.ExecuteAsync(tag, param));
    }
}

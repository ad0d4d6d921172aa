using DryIoc;
using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace OneApp.Modules.Tests;

/// <summary>
/// Navigation as the app's navigation service does it, without pages (Lib.UI, which shows them, is not in the
/// build yet, and with it the UI compositions that register the view models with their pages): the view model is
/// created from the container, given its parameter, and kept on a stack per tag.
/// </summary>
internal sealed class ViewModelNavigation(DryIoc.IContainer container) : INavigationService
{
    private readonly List<(NavigationTag Tag, object ViewModel)> _stack = new();

    public object? Current => _stack.Count == 0 ? null : _stack[^1].ViewModel;

    public Task ExecuteActionAsync(INavigationActionAsync navigationAction, NavigationTag tag) =>
        navigationAction.ExecuteAsync(tag);

    public Task ExecuteActionAsync<T>(INavigationActionAsync<T> navigationAction, NavigationTag tag, T param) =>
        navigationAction.ExecuteAsync(tag, param);

    public Task NavigateToAsync<TViewModel>(NavigationTag tag, bool animated = true)
    {
        Push(tag, Create<TViewModel>()!);
        return Task.CompletedTask;
    }

    public Task NavigateToAsync<TViewModel, TParam>(NavigationTag tag, TParam parameter) where TViewModel : INavigationAware<TParam>
    {
        var viewModel = Create<TViewModel>();
        viewModel.HandleInputParameter(parameter);
        Push(tag, viewModel);
        return Task.CompletedTask;
    }

    public Task RemovePagesAsync(NavigationTag tag)
    {
        _stack.RemoveAll(entry => entry.Tag.Equals(tag));
        return Task.CompletedTask;
    }

    public Task GoBackAsync(NavigationTag tag)
    {
        var index = _stack.FindLastIndex(entry => entry.Tag.Equals(tag));
        if (index >= 0)
            _stack.RemoveAt(index);
        return Task.CompletedTask;
    }

    public Task GoBackAsync<T>(T param, NavigationTag tag) => GoBackAsync(tag);

    /// <summary>As the app's go-back-to: back to the view model's page when it is on the stack, else onto it.</summary>
    public Task GoBackToAsync<TViewModel>(NavigationTag tag)
    {
        if (_stack.All(entry => entry.ViewModel is not TViewModel))
            return NavigateToAsync<TViewModel>(tag);
        while (_stack.Count > 0 && _stack[^1].ViewModel is not TViewModel)
            _stack.RemoveAt(_stack.Count - 1);
        return Task.CompletedTask;
    }

    private T Create<T>()
    {
        if (!container.IsRegistered<T>())
            container.Register<T>();
        return container.Resolve<T>();
    }

    private void Push(NavigationTag tag, object viewModel)
    {
        // As the app: the page is on the stack when its view model hears it was navigated to.
        _stack.Add((tag, viewModel));
        (viewModel as INavigationAware)?.OnNavigatedTo();
    }
}

/*
 * Delivers navigation lifecycle events to a page, to the elements in its visual tree and to their
 * binding contexts. Arriving on a page logs it, reports the page type as a screen change, then
 * calls OnNavigatedTo. Leaving calls BeforeNavigatedFrom. Input parameters go only to the page and
 * its own binding context. Removing a page disposes every disposable element or binding context
 * under it.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Navigation.ScreenChange;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.Navigation;

internal sealed class NavigationAwareNotifier : INavigationAwareNotifier
{
    private readonly IScreenChangeNotifier _screenChangeNotifier;
    private readonly IAppLogger<NavigationAwareNotifier> _logger;

    public NavigationAwareNotifier(IScreenChangeNotifier screenChangeNotifier, IAppLogger<NavigationAwareNotifier> logger)
    {
        _screenChangeNotifier = screenChangeNotifier;
        _logger = logger;
    }

    public void CallOnNavigatedTo(Element? page)
    {
        if (page != null)
        {
            _logger.Debug("Navigated to: {PageTypeName}", page.GetType().Name);
            // Only the page's runtime type is reported, not the instance.
            _screenChangeNotifier?.NotifyScreenChange(page.GetType());
            GetAllNavigationAwareComponents(page).ForEach(navAware => navAware.OnNavigatedTo());
        }
    }

    public void CallBeforeNavigatedFrom(Element? page)
    {
        if (page != null)
        {
            _logger.Debug("Navigating from: {PageTypeName}", page.GetType().Name);
            GetAllNavigationAwareComponents(page).ForEach(navAware => navAware.BeforeNavigatedFrom());
        }
    }

    /// <summary>
    /// The page and its binding context each receive the parameter if either implements
    /// INavigationAware&lt;T&gt; for the same T, so both can receive it.
    /// </summary>
    public void CallHandleInputParameter<T>(Page page, T parameter)
    {
        if (page is INavigationAware<T> navigationAware)
        {
            navigationAware.HandleInputParameter(parameter);
        }

        if (page?.BindingContext is INavigationAware<T> navigationAwareFromBindingContext)
        {
            navigationAwareFromBindingContext.HandleInputParameter(parameter);
        }
    }

    public void CallBeforeRemovedFromStack(Page page) => GetAllDisposableElements(page).ForEach(disposable => disposable.Dispose());

    /// <summary>
    /// For each element, both the element and its BindingContext are checked, so a view model is
    /// notified even when its view is not navigation aware.
    /// </summary>
    private static List<INavigationAware> GetAllNavigationAwareComponents(Element? element)
    {
        if (element is null)
        {
            return [];
        }

        var elements = new List<Element?> { element };

        // A page that implements INavigationAware with ShouldNotifyChildComponents set to false
        // keeps its descendants from being notified, so only the page and its binding context are
        // collected.
        if (element is not INavigationAware { ShouldNotifyChildComponents: false })
        {
            var components = element.GetVisualTreeDescendants().Select(d => d as Element);
            elements.AddRange(components);
        }

        // Distinct calls an object once when the same view model is bound to several elements in
        // the tree.
        return elements.SelectMany(d => new object?[] { d, d?.BindingContext }).OfType<INavigationAware>().Distinct().ToList();
    }

    private static List<IDisposable> GetAllDisposableElements(Element? element)
    {
        if (element is null)
        {
            return [];
        }

        var disposables = element is IDisposable disposable ? [disposable] : new List<IDisposable>();

        // Descendants and their binding contexts are merged after the page, so a child view model
        // is disposed together with its page.
        disposables = disposables.Concat(element.GetVisualTreeDescendants()
            .Select(d => d as Element)
            .SelectMany(d => new object?[] { d, d?.BindingContext }).OfType<IDisposable>().Distinct()).ToList();

        return disposables;
    }
}

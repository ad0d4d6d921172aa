/*
 * Navigation contracts keyed by a NavigationTag. The service navigates to view models, goes back,
 * removes pages and runs navigation actions, each with or without a parameter.
 */
using Syrora.OneApp.Lib.UI.Core.ViewModels;

namespace Syrora.OneApp.Lib.UI.Core.Navigation;

public interface INavigationService
{
    Task ExecuteActionAsync(INavigationActionAsync navigationAction, NavigationTag tag);

    Task ExecuteActionAsync<T>(INavigationActionAsync<T> navigationAction, NavigationTag tag, T param);

    Task NavigateToAsync<TViewModel>(NavigationTag tag, bool animated = true);

    /// <summary>
    /// TViewModel must accept TParam through INavigationAware&lt;TParam&gt;, which ties the
    /// parameter type to the target.
    /// </summary>
    Task NavigateToAsync<TViewModel, TParam>(NavigationTag tag, TParam parameter)
        where TViewModel : INavigationAware<TParam>;

    Task RemovePagesAsync(NavigationTag tag);

    Task GoBackAsync(NavigationTag tag);

    Task GoBackAsync<T>(T param, NavigationTag tag);

    Task GoBackToAsync<TViewModel>(NavigationTag tag);
}

public interface INavigationActionAsync
{
    Task ExecuteAsync(NavigationTag tag, bool animated = true);
}

public interface INavigationActionAsync<in T>
{
    Task ExecuteAsync(NavigationTag tag, T param, bool animated = true);
}

public sealed class NavigationTag
{
    /// <summary>
    /// Returns a new instance on each call, and all Default tags compare equal by Value.
    /// </summary>
    public static NavigationTag Default => new(string.Empty);

    public NavigationTag(string value)
    {
        Value = value;
    }

    public string Value { get; }

    public static implicit operator string(NavigationTag navigationTag) => navigationTag.ToString()!;

    public override string ToString() => Value;

    /// <summary>
    /// Hash and equality both use Value alone with ordinal string comparison, so tags with the same
    /// text act as the same key.
    /// </summary>
    public override int GetHashCode() => Value.GetHashCode();

    public override bool Equals(object? obj) => obj is NavigationTag tag && Equals(tag);

    private bool Equals(NavigationTag other) => this.Value == other.Value;
}

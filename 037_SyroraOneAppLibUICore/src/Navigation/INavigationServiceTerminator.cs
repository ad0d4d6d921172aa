/*
 * Contract for a navigation with a parameter after which further navigations are to end.
 */
namespace Syrora.OneApp.Lib.UI.Core.Navigation;

public interface INavigationServiceTerminator
{
    Task NavigateToAndTerminateFurtherNavigations<TViewModel, TParam>(NavigationTag tag, TParam parameter)
        where TViewModel : INavigationAware<TParam>;
}

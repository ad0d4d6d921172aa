/*
 * Navigation hooks for view models; the default members do nothing and ask for child components to
 * be notified.
 */
namespace Syrora.OneApp.Lib.UI.Core.Navigation;

public interface INavigationAware
{
    public void OnNavigatedTo()
    {
    }

    public void BeforeNavigatedFrom()
    {
    }

    public bool ShouldNotifyChildComponents => true;
}

public interface INavigationAware<in TParam> : INavigationAware
{
    void HandleInputParameter(TParam param);
}

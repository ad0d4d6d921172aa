using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.LogPoints.Contracts;
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.LogPoints.Contracts.ModuleIdentification;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.AboutTheApp.Core.OpenSource;
using Syrora.OneApp.Module.Contracts.AboutTheApp;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;

namespace Syrora.OneApp.Module.AboutTheApp.Core.AppInfo;

/// <summary>
/// Defines the <see cref="AboutTheAppFacade" />
/// </summary>
public sealed class AboutTheAppFacade : IAboutTheAppFacade, IAboutTheAppFlow
{
    /// <summary>
    /// Defines the _navigationService
    /// </summary>
    private readonly INavigationService _navigationService;

    /// <summary>
    /// Defines the _noInternetPopupFacade
    /// </summary>
    private readonly INoInternetPopupFacade _noInternetPopupFacade;

    /// <summary>
    /// Defines the _serviceNotAvailablePopupFacade
    /// </summary>
    private readonly IServiceNotAvailablePopupFacade _serviceNotAvailablePopupFacade;

    /// <summary>
    /// Defines the _moduleIdentifyChangeNotifier
    /// </summary>
    private readonly IModuleIdentifyChangeNotifier _moduleIdentifyChangeNotifier;

    /// <summary>
    /// Defines the _featureKey
    /// </summary>
    private readonly string _featureKey = GodzillaModulesKey.AboutTheApp.ToString();

    /// <summary>
    /// Defines the _tag
    /// </summary>
    private readonly NavigationTag _tag = new(nameof(AboutTheAppFacade));

    /// <summary>
    /// Initializes a new instance of the <see cref="AboutTheAppFacade"/> class.
    /// </summary>
    /// <param name="navigationService">The <see cref="INavigationService"/>.</param>
    /// <param name="noInternetPopupFacade">The <see cref="INoInternetPopupFacade"/>.</param>
    /// <param name="serviceNotAvailablePopupFacade">The <see cref="IServiceNotAvailablePopupFacade"/>.</param>
    /// <param name="moduleIdentifyChangeNotifier">The <see cref="IModuleIdentifyChangeNotifier"/>.</param>
    public AboutTheAppFacade(
        INavigationService navigationService,
        INoInternetPopupFacade noInternetPopupFacade,
        IServiceNotAvailablePopupFacade serviceNotAvailablePopupFacade,
        IModuleIdentifyChangeNotifier moduleIdentifyChangeNotifier)
    {
        _navigationService = navigationService;
        _noInternetPopupFacade = noInternetPopupFacade;
        _serviceNotAvailablePopupFacade = serviceNotAvailablePopupFacade;
        _moduleIdentifyChangeNotifier = moduleIdentifyChangeNotifier;
    }

    /// <summary>
    /// The Start.
    /// </summary>
    /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
    public Task Start()
    {
        // A new GUID is sent each time the module starts, giving every visit its own identifier
        // under the settings feature key.
        _moduleIdentifyChangeNotifier.NotifyModuleIdentifyChange(_featureKey, Guid.NewGuid().ToString());
        // Every screen in this flow navigates with the same tag, so GoBackAsync goes back within
        // this flow's navigation scope.
        return _navigationService.NavigateToAsync<AppInfoViewModel>(_tag, true);
    }

    #region IAboutTheAppFlow
    /// <summary>
    /// The GoBackAsync.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task GoBackAsync() => _navigationService.GoBackAsync(_tag);

    /// <summary>
    /// The ShowOpenSourceSoftwareView.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task ShowOpenSourceSoftwareView() =>
        _navigationService.NavigateToAsync<OpenSourceSoftwareViewModel>(_tag, true);

    /// <summary>
    /// The NotifyServiceUnavailableAsync.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task NotifyServiceUnavailableAsync() =>
        _serviceNotAvailablePopupFacade.Start();

    /// <summary>
    /// The NotifyNoInternetAsync.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task NotifyNoInternetAsync() =>
        _noInternetPopupFacade.Start();

    #endregion
}

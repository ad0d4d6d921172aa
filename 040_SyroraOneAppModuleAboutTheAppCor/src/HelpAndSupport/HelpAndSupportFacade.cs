/*
 * Drives the help-and-support screen and the screens and popups it leads to. Start reports a fresh
 * random identifier under the help-and-support feature key, then navigates to
 * HelpAndSupportViewModel under this facade's tag, and GoBackAsync pops with the same tag. The
 * remaining methods hand off to consumer support, troubleshooting or one of two popups. They pass
 * fixed arguments and return the callee's task without awaiting it, so any exception surfaces in
 * the caller's await.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.LogPoints.Contracts.ModuleIdentification;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.AboutTheApp;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.Contracts.Troubleshooting;

namespace Syrora.OneApp.Module.AboutTheApp.Core.HelpAndSupport;

public sealed class HelpAndSupportFacade : IHelpAndSupportFacade, IHelpAndSupportFlow
{
    private readonly INavigationService _navigationService;
    private readonly INoInternetPopupFacade _noInternetPopupFacade;
    private readonly ITroubleshootingFacade _troubleshootingFacade;
    private readonly IServiceNotAvailablePopupFacade _serviceNotAvailablePopupFacade;
    private readonly IConsumerSupportFacade _consumerSupportFacade;
    private readonly IModuleIdentifyChangeNotifier _moduleIdentifyChangeNotifier;

    /// <summary>
    /// Built once per instance from the enum member's name; it labels this feature for the
    /// module-identify notifier.
    /// </summary>
    private readonly string _featureKey =
        GodzillaModulesKey.HelpAndSupport.ToString();

    /// <summary>
    /// Start and GoBackAsync both pass this tag, so forward and back navigation refer to the same
    /// identity.
    /// </summary>
    private readonly NavigationTag _tag = new(nameof(HelpAndSupportFacade));

    public HelpAndSupportFacade(
        INavigationService navigationService,
        INoInternetPopupFacade noInternetPopupFacade,
        ITroubleshootingFacade troubleshootingFacade,
        IServiceNotAvailablePopupFacade serviceNotAvailablePopupFacade,
        IConsumerSupportFacade consumerSupportFacade,
        IModuleIdentifyChangeNotifier moduleIdentifyChangeNotifier)
    {
        _navigationService = navigationService;
        _noInternetPopupFacade = noInternetPopupFacade;
        _troubleshootingFacade = troubleshootingFacade;
        _serviceNotAvailablePopupFacade = serviceNotAvailablePopupFacade;
        _consumerSupportFacade = consumerSupportFacade;
        _moduleIdentifyChangeNotifier = moduleIdentifyChangeNotifier;
    }

    public async Task Start()
    {
        // A new GUID is sent on every Start, so each entry into the feature is reported as a
        // separate identity change before navigation begins.
        _moduleIdentifyChangeNotifier.NotifyModuleIdentifyChange(_featureKey, Guid.NewGuid().ToString());
        await _navigationService.NavigateToAsync<HelpAndSupportViewModel>(_tag);
    }

    public Task GoBackAsync()
    {
        return _navigationService.GoBackAsync(_tag);
    }

    public Task GoToConsumerSupport(string consumerSupportEmail)
    {
        // The boolean argument is always true for calls from this facade; only the email varies.
        return _consumerSupportFacade.Start(new ConsumerSupportNavigationParameter(true, consumerSupportEmail));
    }

    public Task NotifyServiceUnavailable()
    {
        return _serviceNotAvailablePopupFacade.Start();
    }

    public Task NotifyNoInternet()
    {
        return _noInternetPopupFacade.Start();
    }

    public Task GoToTroubleshooting()
    {
        // No notifications are passed and the root solution is requested, with the
        // connection-messages alert bar turned on.
        var param = new TroubleshootingParameter(
            notifications: null,
            TroubleshootingSolution.Root,
            shouldShowConnectionMessagesAlertBar: true);

        return _troubleshootingFacade.Start(param);
    }
}

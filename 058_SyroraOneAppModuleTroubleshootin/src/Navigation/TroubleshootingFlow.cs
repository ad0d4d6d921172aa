/*
 * Runs the troubleshooting pages as one navigation stack under its own tag, opening solution
 * screens or issue pages and counting the pages it has pushed. Start stores the caller's
 * parameter, whose notifications and alert bar mode the screens read during the run, resets the
 * count and opens the named solution. Going back pops one page until only the first is left, then
 * ends like finishing: all tagged pages are removed and the chosen notification callback runs. The
 * container registers it as a singleton, so every screen shares one run's parameter and count
 * until the next Start.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.Troubleshooting;
using Syrora.OneApp.Module.Troubleshooting.Core.Configuration;
using Syrora.OneApp.Module.Troubleshooting.Core.IssueTracking.DeadBrother;
using Syrora.OneApp.Module.Troubleshooting.Core.Models;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.BottomSheet;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.ConnectToTv;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids;

namespace Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

/// <summary>
/// Starts troubleshooting in the solution the parameter names, keeps the parameter's alert bar mode
/// for the screens, opens the solutions and issue pages the screens choose, and closes its pages on going back or
/// when the user finishes with an outcome (the caller's callback for it runs).
/// </summary>
public sealed class TroubleshootingFlow : ITroubleshootingFlow, ITroubleshootingAlertBarRunMode
{
    private readonly INavigationService _navigationService;
    private readonly IPairAgainHearingAidsToDeviceFlow _pairAgainFlow;
    /// <summary>
    /// Every page this flow pushes carries this tag, so going back and removing pages touch only
    /// troubleshooting pages.
    /// </summary>
    private readonly NavigationTag _rootTag = new(nameof(TroubleshootingFlow));

    /// <summary>
    /// Default parameter, so the alert bar mode and notifications can be read before any Start.
    /// </summary>
    private TroubleshootingParameter _parameter = new();
    /// <summary>
    /// Pages pushed since Start minus pages popped; it decides whether back pops one page or ends
    /// the run. The Android pair-again branch does not add to it.
    /// </summary>
    private int _openPages;

    public TroubleshootingFlow(INavigationService navigationService, IPairAgainHearingAidsToDeviceFlow pairAgainFlow)
    {
        _navigationService = navigationService;
        _pairAgainFlow = pairAgainFlow;
    }

    public bool ShouldShowConnectionMessagesAlertBar => _parameter.ShouldShowConnectionMessagesAlertBar;

    /// <summary>
    /// The generic parameter is narrowed to its base type, so both overloads share one start path.
    /// </summary>
    public Task Start<T>(TroubleshootingParameter<T> parameter) => Start((TroubleshootingParameter)parameter);

    public Task Start(TroubleshootingParameter parameters)
    {
        _parameter = parameters;
        // Reset so that a run which ended without FinishAsync does not inflate the new run's
        // count.
        _openPages = 0;

        return GoToSolutionAsync(parameters.Solution);
    }

    public Task GoToSolutionAsync(TroubleshootingSolution solution)
    {
        // Solutions with their own screen push it and count one page. Issue-style solutions open
        // the issue's group page instead; for example, OneHearingAidDisconnected opens the
        // one-aid-disconnected group. TurnOffAllOtherBluetoothDevices and
        // TurnOffBluetoothInAllNearbyDevices open the same view model. The Android pair-again
        // solution starts a separate flow that reports through the caller's unpair callback and is
        // not counted. Any unlisted solution throws NotSupportedException.
        return solution switch
        {
            TroubleshootingSolution.PairAgainYourHearingAids_iOS => Open<PairAgainYourHearingAidsViewModel>(),
            TroubleshootingSolution.PairAgainYourHearingAids_Android =>
                _pairAgainFlow.Start(new PairAgainParameter(_parameter.Notifications.OnFinishedWithUnpairAction)),
            TroubleshootingSolution.Root => Open<RootTroubleshootingViewModel>(),
            TroubleshootingSolution.RestartYourHearingAids => Open<RestartHearingAidsViewModel>(),
            TroubleshootingSolution.RestartTheApp => Open<RestartTheAppViewModel>(),
            TroubleshootingSolution.TurnBluetoothOffAndOn => Open<TurnBluetoothOffAndOnViewModel>(),
            TroubleshootingSolution.UnpairHearingAids => Open<UnpairHearingAidsViewModel>(),
            TroubleshootingSolution.ClearBluetoothCache => Open<ClearBluetoothCacheViewModel>(),
            TroubleshootingSolution.CheckTheBatteries => Open<CheckTheBatteriesViewModel>(),
            TroubleshootingSolution.TryWithoutHearingAids => Open<TryWithoutHearingAidsViewModel>(),
            TroubleshootingSolution.RestartYourMobileDevice => Open<RestartMobileDeviceViewModel>(),
            TroubleshootingSolution.Follow3Rules => Open<Follow3RulesViewModel>(),
            TroubleshootingSolution.TurnOffAllOtherBluetoothDevices => Open<TurnOffBluetoothInAllNearbyDevicesViewModel>(),
            TroubleshootingSolution.CheckForMobileDeviceUpdates => Open<CheckForMobileDeviceUpdatesViewModel>(),
            TroubleshootingSolution.TurnOffBluetoothInAllNearbyDevices => Open<TurnOffBluetoothInAllNearbyDevicesViewModel>(),
            TroubleshootingSolution.TurnOffWiFi => Open<TurnOffWiFiViewModel>(),
            TroubleshootingSolution.TurnOffBluetoothInOtherNearbyPhones => Open<TurnOffBluetoothInOtherNearbyPhonesViewModel>(),
            TroubleshootingSolution.PlaySound => Open<PlaySoundViewModel>(),
            TroubleshootingSolution.ConnectivityIssues => Open<ConnectivityBottomSheetViewModel>(),
            TroubleshootingSolution.ConnectToTvSet => Open<ConnectToTvSetViewModel>(),
            TroubleshootingSolution.ConnectTvaToslink => Open<ConnectTvaToslinkViewModel>(),
            TroubleshootingSolution.ConnectTvaRca => Open<ConnectTvaRcaViewModel>(),
            TroubleshootingSolution.ConnectTvaScart => Open<ConnectTvaScartViewModel>(),
            TroubleshootingSolution.ConnectTvaMiniJack => Open<ConnectTvaMiniJackViewModel>(),
            TroubleshootingSolution.DisablePhoneSystemSounds => Open<DisablePhoneSystemSoundsViewModel>(),
            TroubleshootingSolution.CloseApp => Open<CloseAppViewModel>(),
            TroubleshootingSolution.PairTvaWithHearingAids => Open<PairTvaWithHearingAidsViewModel>(),
            TroubleshootingSolution.PairTvaWithHearingAidsAgain => Open<PairTvaWithHearingAidsAgainViewModel>(),
            TroubleshootingSolution.TvSoundTooLoud => GoToGroupAsync(TroubleshootingSolutionsGroup.TvSoundTooLoud),
            TroubleshootingSolution.PutTvaCloserToHearingAids => Open<PutTvaCloserToHearingAidsViewModel>(),
            TroubleshootingSolution.PutSilentMode => Open<PutSilentModeViewModel>(),
            TroubleshootingSolution.ContactHcp => Open<ContactHcpViewModel>(),
            TroubleshootingSolution.BatteryHowToHandleNew => Open<BatteryHowToHandleNewViewModel>(),
            TroubleshootingSolution.BatteryHowToImproveReadings => Open<BatteryHowToImproveReadingsViewModel>(),
            TroubleshootingSolution.BatteryHowToExtendLife => Open<BatteryHowToExtendLifeViewModel>(),
            TroubleshootingSolution.Use1HearingAid => Open<Use1HearingAidViewModel>(),
            TroubleshootingSolution.ReconnectHearingAids => Open<ReconnectHearingAidsViewModel>(),
            TroubleshootingSolution.RemovePairingWithOtherDevices => Open<RemovePairingsWithOtherDevicesViewModel>(),
            TroubleshootingSolution.RemoveOtherBluetoothConnections => Open<RemoveOtherBluetoothConnectionsViewModel>(),
            TroubleshootingSolution.RepeatingStreamingBreaks => GoToGroupAsync(TroubleshootingSolutionsGroup.RepeatingStreamingBreaks),
            TroubleshootingSolution.RepeatingStreamingBreaksWithBottomSheet => Open<RepetitiveDisconnectionsBottomSheetViewModel>(),
            TroubleshootingSolution.OneHearingAidDisconnected => GoToGroupAsync(TroubleshootingSolutionsGroup.OneHearingAidDisconnectedFromTheApp),
            TroubleshootingSolution.OneHearingAidDisconnectedWithBottomSheet => Open<OneHearingAidDisconnectedBottomSheetViewModel>(),
            TroubleshootingSolution.OneHearingAidNotStreaming => GoToGroupAsync(TroubleshootingSolutionsGroup.OneHearingAidNotStreaming),
            TroubleshootingSolution.GeneralConnectivityIssues or TroubleshootingSolution.PairingConnectivityIssues =>
                GoToGroupAsync(TroubleshootingSolutionsGroup.GeneralConnectivityIssues),
            TroubleshootingSolution.PhoneInterruptTv => GoToGroupAsync(TroubleshootingSolutionsGroup.PhoneInterruptsTV),
            TroubleshootingSolution.TvSoundsOffOn => GoToGroupAsync(TroubleshootingSolutionsGroup.TvSoundsOffOn),
            TroubleshootingSolution.AppSwitchingPrograms => GoToGroupAsync(TroubleshootingSolutionsGroup.AppSwitchingPrograms),
            TroubleshootingSolution.HearingAidsDisconnectedIssues => Open<HearingAidsDisconnectedViewModel>(),
            // Contact support is the consumer support module's screen: the solution lists open it themselves.
            _ => throw new NotSupportedException($"{solution} has no troubleshooting screen.")
        };
    }

    public Task GoToGroupAsync(TroubleshootingSolutionsGroup group)
    {
        // The group page counts as one page, like a solution screen, and its view model receives
        // the group as navigation input.
        _openPages++;
        return _navigationService.NavigateToAsync<TroubleshootingSolutionsGroupViewModel, TroubleshootingSolutionsGroup>(_rootTag, group);
    }

    public async Task GoBackAsync()
    {
        // With one page or none left, back ends the whole run. For example, Start opens a screen
        // (count 1) and its list opens another (2). Back then pops to 1, and the next back
        // finishes with no action.
        if (_openPages <= 1)
        {
            await GoBackToAsync();
            return;
        }

        _openPages--;
        await _navigationService.GoBackAsync(_rootTag);
    }

    public async Task GoBackToAsync()
    {
        // Selects the no-action notification; if it is null, nothing runs after the pages close.
        await FinishAsync(notifications => notifications.OnFinishedWithNoAction);
    }

    public async Task FinishAsync(Func<TroubleshootingNotifications, Func<Task>?> outcome)
    {
        // Pages are removed before the callback runs, so the callback runs with the
        // troubleshooting pages already gone.
        _openPages = 0;
        await _navigationService.RemovePagesAsync(_rootTag);

        // The caller's selector picks one notification from the parameter given to Start. For
        // example, the connectivity sheet picks the use-one-aid action. A selector that returns
        // null ends the run silently.
        var callback = outcome(_parameter.Notifications);
        if (callback != null)
        {
            await callback();
        }
    }

    private Task Open<TViewModel>()
    {
        // Each pushed screen adds one, so back knows when it has reached the first page.
        _openPages++;
        return _navigationService.NavigateToAsync<TViewModel>(_rootTag);
    }
}

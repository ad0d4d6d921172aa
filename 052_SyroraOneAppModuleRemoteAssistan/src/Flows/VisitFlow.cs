/*
 * Drives the remote visit screens as a small state machine. The state is the name of the current
 * view model held in _currentVm, and the empty string means no visit screen is up. GoNext moves
 * empty to Visit, Visit or Chat to EndVisit, and EndVisit back to empty. GoBack may pop the chat,
 * close the visit or throw. A single _isPopupOpen flag allows one popup at a time and drops later
 * popup requests silently. Navigation and the session and message side effects always follow this
 * state, so the state must be set alongside each navigation.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.RemoteAssistance.Core.AppMessages;
using Syrora.OneApp.Module.RemoteAssistance.Core.Models;
using Syrora.OneApp.Module.RemoteAssistance.Core.Navigation;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.VisitStatus;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Flows;

internal class VisitFlow : IVisitFlow
{
    private readonly INavigationService _navigationService;
    private readonly IRemoteAssistanceSessionManager _sessionManager;
    private readonly ISomethingWentWrongPopupFacade _somethingWentWrongFacade;
    private readonly IRemoteVisitInProgressMessageInvoker _remoteVisitInProgressMessageInvoker;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;
    private readonly IVisitStatusService _visitStatusService;

    /// <summary>
    /// True while a popup is showing. It is set before the popup opens and reset by
    /// ClosePopupAsync, the error popup's completion and every visit close path.
    /// </summary>
    private bool _isPopupOpen;
    /// <summary>
    /// Holds a nameof value of a view model; comparisons are on these exact strings.
    /// </summary>
    private string _currentVm = string.Empty;

    public VisitFlow(INavigationService navigationService,
                     IRemoteAssistanceSessionManager sessionManager,
                     ISomethingWentWrongPopupFacade somethingWentWrongFacade,
                     IRemoteVisitInProgressMessageInvoker remoteVisitInProgressMessageInvoker,
                     IPerformanceMeasurementService performanceMeasurementService,
                     IVisitStatusService visitStatusService)
    {
        _navigationService = navigationService;
        _sessionManager = sessionManager;
        _somethingWentWrongFacade = somethingWentWrongFacade;
        _remoteVisitInProgressMessageInvoker = remoteVisitInProgressMessageInvoker;
        _performanceMeasurementService = performanceMeasurementService;
        _visitStatusService = visitStatusService;
    }

    public Task StartAsync()
    {
        return GoNextInternalAsync();
    }

    /// <summary>
    /// shouldNotifyHcp tells the professional that the visit ends before the session closes; every
    /// caller takes the same transition.
    /// </summary>
    public Task GoNextAsync(bool shouldNotifyHcp)
    {
        return GoNextInternalAsync(shouldNotifyHcp);
    }

    public async Task GoBackAsync()
    {
        // From the chat, only the chat page is popped and the state returns to the waiting room.
        if (_currentVm == nameof(VisitChatViewModel))
        {
            await _navigationService.GoBackAsync(NavigationTags.VisitTag);
            _currentVm = nameof(VisitViewModel);
        }
        else if (_currentVm == nameof(UpdateAppViewModel))
        {
            // The update popup is removed first, then the visit stack is popped.
            await ClosePopupAsync();
            await CloseVisitAsync();
        }
        else
        {
            // Any other state, such as the empty string or EndVisitViewModel, throws here.
            if (_currentVm != nameof(VisitViewModel))
            {
                throw new InvalidOperationException("Navigation back is only allowed from VisitViewModel when EU is on waiting room.");
            }

            await CloseVisitAsync();
        }
    }

    public Task ShowUpdateAppAsync()
    {
        // The state is set even if an open popup causes ShowPopupAsync to return without showing
        // this one.
        _currentVm = nameof(UpdateAppViewModel);
        return ShowPopupAsync<UpdateAppViewModel>();
    }

    public Task ShowEuLostConnectionAsync(EuOfflineParameter parameter)
    {
        // The EU and HCP lost-connection popups leave _currentVm unchanged, so GoBack and GoNext
        // still act on the underlying screen.
        return ShowPopupAsync<EuOfflineViewModel, EuOfflineParameter>(parameter);
    }

    public Task ShowHcpLostConnectionAsync(bool isInSituMode)
    {
        return ShowPopupAsync<HcpOfflineViewModel, bool>(isInSituMode);
    }

    public async Task ShowSomethingWentWrongAsync(Action cleanUpAction)
    {
        // A second error request while any popup is open is dropped, and its cleanup action never
        // runs.
        if (_isPopupOpen)
        {
            return;
        }

        _isPopupOpen = true;

        // The flag is cleared inside the completion handler, so it stays set for as long as the
        // error popup is up.
        await _somethingWentWrongFacade.Start(new CompletionHandler(async () =>
        {
            _isPopupOpen = false;

            cleanUpAction();
            await CloseVisitAsync();
        }));
    }

    public async Task ClosePopupAsync()
    {
        if (_isPopupOpen)
        {
            // Every page under the popup tag is removed; when no popup is marked open, nothing is
            // navigated.
            await _navigationService.RemovePagesAsync(NavigationTags.PopupNavigationTag);
            _isPopupOpen = false;
        }
    }

    public async Task GoToChatAsync()
    {
        _currentVm = nameof(VisitChatViewModel);
        await _navigationService.NavigateToAsync<VisitChatViewModel>(NavigationTags.VisitTag);
    }

    public Task ShowInSituAsync(bool isHiCorrupted)
    {
        return ShowPopupAsync<InSituViewModel, bool>(isHiCorrupted);
    }

    private async Task GoToVisitAsync()
    {
        // The measurement starts before navigating, so the navigation time is part of it.
        _performanceMeasurementService.StartOrContinueMeasurement("UX.RemoteAssistance.WaitingRoom.SelfView", VisitViewModel.SelfViewSensorId);
        // Enabled here on entering the visit. It is disabled only in CloseEndVisitAsync.
        _remoteVisitInProgressMessageInvoker.MarkVisitModuleAsEnabled();

        _currentVm = nameof(VisitViewModel);
        await _navigationService.NavigateToAsync<VisitViewModel>(NavigationTags.VisitTag);
    }

    private async Task GoToEndVisitAsync(bool shouldNotifyHcp)
    {
        _currentVm = nameof(EndVisitViewModel);

        if (shouldNotifyHcp)
        {
            // The notification is sent before the session closes, with no cancellation.
            await _visitStatusService.SendEndVisitAsync(CancellationToken.None);
        }

        _sessionManager.CloseSession();

        // Open popups are cleared before the end page is shown. The end page is pushed before the
        // visit pages are removed.
        await _navigationService.RemovePagesAsync(NavigationTags.PopupNavigationTag);
        _isPopupOpen = false;
        await _navigationService.NavigateToAsync<EndVisitViewModel>(NavigationTags.EndVisitTag);
        await _navigationService.RemovePagesAsync(NavigationTags.VisitTag);
    }

    private async Task CloseEndVisitAsync()
    {
        _currentVm = string.Empty;
        _isPopupOpen = false;
        // Pages are removed before the in-progress message is switched off.
        await _navigationService.RemovePagesAsync(NavigationTags.EndVisitTag);
        _remoteVisitInProgressMessageInvoker.MarkVisitModuleAsDisabled();
    }

    private Task CloseVisitAsync()
    {
        _currentVm = string.Empty;
        _isPopupOpen = false;
        // Pops the visit stack without closing the session or changing the in-progress message.
        return _navigationService.GoBackAsync(NavigationTags.VisitTag);
    }

    private async Task ShowPopupAsync<T>()
    {
        // A request made while a popup is open is ignored and does not wait for that popup.
        if (_isPopupOpen)
        {
            return;
        }

        _isPopupOpen = true;
        await _navigationService.NavigateToAsync<T>(NavigationTags.PopupNavigationTag);
    }

    private async Task ShowPopupAsync<T, TParam>(TParam param)
        where T : INavigationAware<TParam>
        where TParam : notnull
    {
        if (_isPopupOpen)
        {
            return;
        }

        _isPopupOpen = true;
        await _navigationService.NavigateToAsync<T, TParam>(NavigationTags.PopupNavigationTag, param);
    }

    private async Task GoNextInternalAsync(bool shouldNotifyHcp = false)
    {
        // Example: with _currentVm equal to nameof(VisitChatViewModel), the visit ends, and
        // shouldNotifyHcp decides whether the end-visit status is sent first. An empty string or
        // any unlisted name starts the visit.
        Task task = _currentVm switch
        {
            nameof(VisitViewModel) => GoToEndVisitAsync(shouldNotifyHcp),
            nameof(EndVisitViewModel) => CloseEndVisitAsync(),
            nameof(VisitChatViewModel) => GoToEndVisitAsync(shouldNotifyHcp),
            _ => GoToVisitAsync(),
        };
        await task;
    }
}

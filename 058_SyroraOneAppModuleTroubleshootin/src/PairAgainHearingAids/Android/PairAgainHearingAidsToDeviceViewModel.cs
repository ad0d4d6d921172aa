/*
 * Runs the Android screen where the user unpairs the hearing instruments, and hands every
 * navigation step to the shared pair-again flow. Unpair runs through a ReactiveCommand whose
 * executing state drives UnpairingInProgress. Only a successful unpair calls the flow's
 * OnUnpairedAction, which opens the bottom sheet. The back command and the alert bar's pairing
 * call-to-action also go to the flow, so this view model never navigates on its own.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Module.Troubleshooting.Core.Configuration;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids.Android;

public class PairAgainHearingAidsToDeviceViewModel : ReactiveObject, IContainBackButton, IContainAlertBar
{
    private readonly IPairingManager _pairingManager;
    private readonly IPairAgainHearingAidsToDeviceFlow _flow;

    public PairAgainHearingAidsToDeviceViewModel(
        IPairingManager pairingManager,
        IPairAgainHearingAidsToDeviceFlow flow,
        IAlertBarViewModelBuilder alertBarViewModelBuilder,
        ITroubleshootingAlertBarRunMode troubleshootingAlertBarRunMode)
    {
        _pairingManager = pairingManager;
        _flow = flow;

        // WithIsExecutingProperty feeds the command's IsExecuting state into UnpairingInProgress,
        // so the property stays true from the start of Unpair until its task ends.
        UnpairCommand = ReactiveCommand.CreateFromTask(Unpair)
                                       .WithIsExecutingProperty(this, vm => vm.UnpairingInProgress);
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);

        // The StartPairingDirect call-to-action in the alert bar runs the flow's GoToPairing, the
        // same path as the bottom sheet's PairAgain.
        AlertBarViewModel = alertBarViewModelBuilder
                            .WithCustomInteraction(
                                AppMessageId.StartPairingDirect_CallToAction,
                                _flow.GoToPairing)
                            .WithCustomPriorities(troubleshootingAlertBarRunMode.ShouldShowConnectionMessagesAlertBar ?
                                                 AlertPriorities.Default :
                                                 AlertPriorities.WithoutConnectionMessages)
                            .Build();
    }

    public ICommand UnpairCommand { get; }
    public ICommand GoBackCommand { get; }
    public IAlertBarViewModel AlertBarViewModel { get; }
    [ObservableAsProperty] public bool UnpairingInProgress { get; }

    private async Task Unpair()
    {
        var success = await _pairingManager.UnpairHearingInstrumentsAsync();
        // When the unpair reports false nothing follows, and the user stays on this page and can
        // run the command again.
        if (success)
        {
            await _flow.OnUnpairedAction();
        }
    }
}

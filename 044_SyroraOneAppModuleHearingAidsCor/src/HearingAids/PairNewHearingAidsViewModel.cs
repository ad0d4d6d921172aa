using System.Reactive;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Module.Contracts.PairingFlow;
using Syrora.OneApp.Module.HearingAids.Core.Navigation;

namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids;

/// <summary>
/// Pairing other hearing aids while some are paired: the pairing flow starts with the paired ones removed.
/// </summary>
public sealed class PairNewHearingAidsViewModel : ReactiveObject
{
    public PairNewHearingAidsViewModel(IEntryPointNavigationFlow entryPointNavigationFlow)
    {
        UnpairCurrentCommand = ReactiveCommand.CreateFromTask(() =>
            entryPointNavigationFlow.GoToPairingFlow(new PairingFlowCallbacks(PairingFlowCompletionHandler: null, RemovePairedDevices: true)));
        UnpairCurrentCommand.IsExecuting.ToPropertyEx(this, x => x.IsUnpairing);
    }

    public ReactiveCommand<Unit, Unit> UnpairCurrentCommand { get; }

    [ObservableAsProperty] public bool IsUnpairing { get; }
}

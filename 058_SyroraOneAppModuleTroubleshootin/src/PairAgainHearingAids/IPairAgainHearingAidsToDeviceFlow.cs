/*
 * Defines the contract for the pair-again navigation flow and the parameter for Start, whose
 * optional callback runs when the user chooses to pair again.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids;

public interface IPairAgainHearingAidsToDeviceFlow
{
    Task Start(PairAgainParameter parameter);
    Task OnUnpairedAction();
    Task GoToPairing();
    Task GoBackAsync();
}

public sealed class PairAgainParameter
{
    public PairAgainParameter(Func<Task>? onGoToPairing = null)
    {
        OnGoToPairing = onGoToPairing;
    }

    public Func<Task>? OnGoToPairing { get; }
}

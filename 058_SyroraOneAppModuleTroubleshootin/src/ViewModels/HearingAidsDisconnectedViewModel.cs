/*
 * Offers the two first things to try when the aids did not reconnect as direct commands, and the
 * rest as a list built by the decorators. Each command asks the flow to navigate to a fixed
 * solution. The list is built once at construction and does not change afterwards.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ReactiveUI;
using Syrora.OneApp.Module.Contracts.Troubleshooting;
using Syrora.OneApp.Module.Troubleshooting.Core.Models;
using Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

/// <summary>
/// The hearing aids did not reconnect: turning Bluetooth off and on, then restarting the aids, then the other
/// solutions.
/// </summary>
public sealed class HearingAidsDisconnectedViewModel : TroubleshootingStepViewModel
{
    public HearingAidsDisconnectedViewModel(ITroubleshootingFlow flow, TroubleshootingSolutionDecorators decorators)
        : base(flow)
    {
        BluetoothOffAndOnAgainCommand =
            ReactiveCommand.CreateFromTask(() => flow.GoToSolutionAsync(TroubleshootingSolution.TurnBluetoothOffAndOn));
        RestartHearingAidsCommand =
            ReactiveCommand.CreateFromTask(() => flow.GoToSolutionAsync(TroubleshootingSolution.RestartYourHearingAids));
        // The five solutions are handed to Create in this order, and OtherSolutions holds whatever
        // Create returns for them.
        OtherSolutions = decorators.Create(
            TroubleshootingSolution.RestartTheApp,
            TroubleshootingSolution.RestartYourMobileDevice,
            TroubleshootingSolution.CheckTheBatteries,
            TroubleshootingSolution.ReconnectHearingAids,
            TroubleshootingSolution.ContactSupport);
    }

    public ICommand BluetoothOffAndOnAgainCommand { get; }

    public ICommand RestartHearingAidsCommand { get; }

    public IReadOnlyList<TroubleshootingSolutionDecorator> OtherSolutions { get; }
}

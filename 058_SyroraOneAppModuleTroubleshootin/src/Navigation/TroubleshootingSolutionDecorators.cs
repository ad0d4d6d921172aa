/*
 * Builds list entries for troubleshooting pages by pairing each solution with a command. Most
 * commands ask the shared troubleshooting flow to open the solution. Contact support instead
 * starts the consumer support facade with the flow's current alert bar mode. For turns an issue
 * group into ranked entries for the current platform.
 */
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using Syrora.OneApp.Module.Contracts.Troubleshooting;
using Syrora.OneApp.Module.Troubleshooting.Core.Configuration;
using Syrora.OneApp.Module.Troubleshooting.Core.Models;

namespace Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

/// <summary>
/// Makes the solution list entries of the troubleshooting pages: each entry's command opens its solution's screen;
/// contact support opens the consumer support module.
/// </summary>
public sealed class TroubleshootingSolutionDecorators
{
    private readonly ITroubleshootingFlow _flow;
    private readonly IConsumerSupportFacade _consumerSupportFacade;
    private readonly ITroubleshootingAlertBarRunMode _alertBarRunMode;
    private readonly IDeviceInfo _deviceInfo;

    public TroubleshootingSolutionDecorators(
        ITroubleshootingFlow flow,
        IConsumerSupportFacade consumerSupportFacade,
        ITroubleshootingAlertBarRunMode alertBarRunMode,
        IDeviceInfo deviceInfo)
    {
        _flow = flow;
        _consumerSupportFacade = consumerSupportFacade;
        _alertBarRunMode = alertBarRunMode;
        _deviceInfo = deviceInfo;
    }

    /// <summary>
    /// Only Android selects the Android pair-again entry; any other platform gets the iOS one.
    /// </summary>
    public TroubleshootingSolutions For(TroubleshootingSolutionsGroup group) =>
        new(TroubleshootingSolutions.For(group, _deviceInfo.GetPlatform() == Platform.Android).Select(Create).ToList());

    public IReadOnlyList<TroubleshootingSolutionDecorator> Create(params TroubleshootingSolution[] solutions) =>
        solutions.Select(Create).ToList();

    /// <summary>
    /// The alert bar mode is read when the command runs, not when the entry is made, so an entry
    /// reflects whichever run is active when it is tapped.
    /// </summary>
    public TroubleshootingSolutionDecorator Create(TroubleshootingSolution solution) =>
        new(solution, solution == TroubleshootingSolution.ContactSupport
            ? ReactiveCommand.CreateFromTask(() => _consumerSupportFacade.Start(
                new ConsumerSupportNavigationParameter(_alertBarRunMode.ShouldShowConnectionMessagesAlertBar)))
            : ReactiveCommand.CreateFromTask(() => _flow.GoToSolutionAsync(solution)));
}

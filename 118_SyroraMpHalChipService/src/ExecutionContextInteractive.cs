/*
 * Execution context for the interactive chip state. It adds event subscription to the base context
 * by turning a list of (node address, event) pairs into one subscribe or unsubscribe HI command.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.ChipService
{
    internal class ExecutionContextInteractive : ExecutionContextGeneral, IExecutionContextInteractive
    {
        public ExecutionContextInteractive(AuroraChipControllerState auroraChipControllerState,
                                           IChipChannel chipControllerChipChannel,
                                           ILoggerProvider loggerProvider,
                                           IPrivateTokenProvider privateTokenProvider,
                                           IHICommandEventFactoryProvider commandEventFactoryProvider,
                                           IChipConfigurationArtifacts chipConfigurationArtifacts,
                                           IControlledStateTimeoutProvider controlledStateTimeoutProvider,
                                           IUninitializeController uninitializeController)
            : base(auroraChipControllerState, chipControllerChipChannel, loggerProvider, privateTokenProvider, commandEventFactoryProvider, chipConfigurationArtifacts, controlledStateTimeoutProvider, uninitializeController)
        {

        }

        /// <summary>
        /// Sent as the subscription service command, with the events as flat (service id, event id) pairs.
        /// </summary>
        public Task SetEventsAsync(bool subscribe, IList<(int nodeAddress, byte evt)> events, CancellationToken cancellationToken)
        {
            // Cancellation is checked only once, before the command is issued, because the token
            // is not passed on to ExecuteHiCommandAsync.
            cancellationToken.ThrowIfCancellationRequested();
            // Each pair is flattened in order, so [(5, 2), (7, 9)] becomes [5, 2, 7, 9]. An empty
            // list sends an empty array.
            var eventInfo = events.SelectMany(e => new[] { e.nodeAddress, (int)e.evt }).ToArray();
            return ExecuteHiCommandAsync(
                subscribe ? "subscription_service.subscribe" : "subscription_service.unsubscribe",
                new Dictionary<string, object> { { "event_info", eventInfo } });
        }
    }
}

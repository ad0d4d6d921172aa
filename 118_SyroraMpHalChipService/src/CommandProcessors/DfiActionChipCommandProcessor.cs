/*
 * Prepares a HI session before a DFI action runs, then hands the action itself to the base
 * ActionChipCommandProcessor. A session is opened only when the controller is in the Dfi state and
 * the current session does not meet the command's minimum. The instrument is awaited until ready
 * first. An ArgumentException while opening leads to service discovery on the chip channel and one
 * further attempt.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.Dfi;
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class DfiActionChipCommandProcessor : ActionChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(DfiActionChipCommand);
        private readonly ILogger? logger;

        public DfiActionChipCommandProcessor(IActionProvider actionProvider, ILoggerProvider? loggerProvider) 
            : base(actionProvider)
        {
            this.logger = loggerProvider?.GetLogger("DfiActionChipCommandProcessor");
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation context, ChipCommand chipCommand)
        {
            var dfiCommand = chipCommand as DfiActionChipCommand;
            if (context.ExecutionContext.CurrentState == ChipControllerState.Dfi
                && context.ExecutionContext.IsNewSessionRequired(dfiCommand!.MinimumRequiredSession))
            {
                // Opening is attempted only after every readiness check requested by
                // VerifyInstrumentOptions.All has been awaited.
                await context.ExecutionContext.WaitForInstrumentReadyAsync(VerifyInstrumentOptions.All)
                    .ConfigureAwait(false);

                // This opens the session. If the channel is not busy it will succeed
                // otherwise old services have been killed - so we need service discovery.
                try
                {
                    await context.ExecutionContext.OpenHiSessionAsync(dfiCommand!.MinimumRequiredSession)
                        .ConfigureAwait(false);
                }
                catch (ArgumentException e)
                {
                    logger?.Warn("Argument exception during DFI", e);
                    // Discovery runs before the retry so the session can be opened on rediscovered
                    // services. A second ArgumentException from the retry is not caught and
                    // propagates to the caller.
                    await context.ExecutionContext.ChipChannel.ServiceDiscovery()
                        .ConfigureAwait(false);
                    await context.ExecutionContext.OpenHiSessionAsync(dfiCommand!.MinimumRequiredSession)
                        .ConfigureAwait(false);
                }
                
                // Reached only after one of the two opening attempts succeeded; if both fail, the
                // flag keeps its previous value.
                context.ExecutionContext.IsSessionOpenedWithDfi = true;
            }

            // Runs whether or not a session was opened above, so the action is always delegated.
            return await base.ProcessCommandAsync(context, chipCommand).ConfigureAwait(false);
        }
    }
}

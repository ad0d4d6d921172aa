/*
 * Writes the variables of a background persist command to NVRAM for the instrument detected on the
 * command's port. It then marks that instrument's fitting state as completed and stores the
 * command's HIID data on it. A factory chooses the write strategy from the detected instrument and
 * the execution context. The fitting state variable is read from the memory map and handed to the
 * write. An optional delay runs first, and the same command instance is returned as the result.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using Syrora.MpHal.ChipService.InternalChipCommands;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using System;
using Syrora.MpHal.ChipService.Queue;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    /// <summary>
    /// The background persist chip command. This command will persist 
    /// the specified variables to NVRAM in the background over 
    /// the chip communication.
    /// </summary>
    [UsedImplicitly]
    internal class BackgroundPersistChipCommandProcessor : OperationChipCommandProcessor
    {
        private const string FittingStatePath = "hiid_pack.production_staging_xble.FittingState";

        private readonly IWriteNvRamStrategyFactory writeNvRamStrategyFactory;
        private readonly ILogger logger;
        private readonly IBackgroundDelayProvider backgroundDelayProvider;

        /// <inheritdoc />
        public override Type ChipCommandType { get; } = typeof(BackgroundPersistChipCommand);

        /// <inheritdoc />
        public BackgroundPersistChipCommandProcessor(IWriteNvRamStrategyFactory writeNvRamStrategyFactory, ILogger<BackgroundPersistChipCommandProcessor> logger, IBackgroundDelayProvider? backgroundDelayProvider = null)
        {
            this.writeNvRamStrategyFactory = writeNvRamStrategyFactory;
            this.logger = logger;
            this.backgroundDelayProvider = backgroundDelayProvider;
        }

        /// <inheritdoc />
        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            // A missing provider or a delay of zero or less skips waiting; for example, a delay of
            // 250 waits 250 ms before anything else runs.
            var delay = this.backgroundDelayProvider?.BackgroundPersistCommandProcessorDelay ?? 0;
            if (delay > 0)
            {
                await Task.Delay(delay).ConfigureAwait(false);
            }

            this.logger?.Debug(() =>
                FormattableString.Invariant($"Start process background command on port {commandParams.ExecutionContext.Port}."));

            // Task.Delay above gets no token, so a cancellation during the delay is first seen
            // here; the token is also passed on to the write.
            commandParams.CancellationToken.ThrowIfCancellationRequested();

            var detected = commandParams.MediumSession.SessionData.DetectedInstruments[commandParams.ExecutionContext.Port];
            var command = (BackgroundPersistChipCommand)chipCommand;

            var writeNvRam = this.writeNvRamStrategyFactory.Create(detected, commandParams.ExecutionContext);
            var fittingState = ((ILogicalMemoryView)commandParams.MemoryMapContainer).SelectVariable(FittingStatePath);

            await writeNvRam.WriteAsync(
                    detected, command.VariablesCollection, fittingState, commandParams.CancellationToken, command.EndUserSettings)
                .ConfigureAwait(false);

            // These updates run only after WriteAsync completes, so if the write throws, neither
            // the fitting state nor the HIID data changes.
            detected?.SetFittingState("Completed");
            detected?.UpdateHiidData(command.HiidData);

            // The FittingID property lookup sits inside the delegate and runs only when the logger
            // evaluates it.
            this.logger?.Debug(() =>
                FormattableString.Invariant($"FittingID_tracking: fittingId updated after BackgroundPersist {command.HiidData.Properties["HIID.ApplicationStagingInfo.FittingID"]}"));
            this.logger?.Debug(() =>
                FormattableString.Invariant($"Finish process background command on port {commandParams.ExecutionContext.Port}."));

            // The incoming command is returned unchanged as the result.
            return command;
        }
    }

}

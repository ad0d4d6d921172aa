/*
 * Clears end-user settings (EUS) on the device with HI commands. It then removes the matching
 * entries from the execution context's EUS cache and from any BackgroundPersistChipCommands still
 * pending for the port. A null name list means all settings and uses the reset-all command, while
 * a list resets each named setting. Each path runs only when the device reports its command as
 * supported. The processor always returns a new, empty ClearEusChipCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.InternalChipCommands;
using Syrora.MpHal.HearingInstrumentCore.Extensions;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class ClearEusChipCommandProcessor : OperationChipCommandProcessor
    {
        private readonly ILogger logger;
        public override Type ChipCommandType { get; } = typeof(ClearEusChipCommand);

        public ClearEusChipCommandProcessor(ILoggerProvider loggerProvider) : base()
        {
            // A null provider leaves logger null. Every log call below is null-conditional, so
            // logging is then skipped.
            logger = loggerProvider?.GetLogger(GetType().ToString());
        }

        internal override Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            ClearEusChipCommand chipCommandTyped = (ClearEusChipCommand)chipCommand;

            return ClearEus(commandParams, chipCommandTyped.EusNames);
        }

        private async Task<ChipCommand> ClearEus(CommandProcessorParamsOperation context, IEnumerable<string> eusNames)
        {
            // The lambda defers building the message, which joins the names with commas or is
            // empty when they are null.
            logger?.Debug(() => $"eusNames: {(eusNames == null ? "" : string.Join(", ", eusNames))}");

            if (eusNames == null)
            {
                // If reset-all is not supported, nothing is cleared and nothing is logged.
                if (context.ExecutionContext.IsHiCommandSupported("end_user_settings.reset_eus_all"))
                {
                    await context.ExecutionContext.ExecuteHiCommandAsync("end_user_settings.reset_eus_all").ConfigureAwait(false);
                    context.ExecutionContext.ClearEusCache();
                    RemoveEusFromBackgroundPersistChipCommands(context, eusNames);
                }
            }
            else
            {
                if (context.ExecutionContext.IsHiCommandSupported("end_user_settings.reset_eus_individual"))
                {
                    List<HIChipCommand> resetIndividualEusHiChipCommands = new List<HIChipCommand>();
                    foreach (string eusName in eusNames)
                    {
                        // One HI command is built per name, each carrying that name as eus_id. A
                        // name listed twice produces two commands.
                        HIChipCommand hiChipCommand = new HIChipCommand(
                            false,
                            true)
                        {
                            CommandName = "end_user_settings.reset_eus_individual",
                            Input = new Dictionary<string, object>
                            {
                                {"eus_id", eusName}
                            },
                            Output = null
                        };

                        resetIndividualEusHiChipCommands.Add(hiChipCommand);
                    }

                    // An empty name list builds no commands, so the device, the cache and the
                    // pending commands are all left untouched.
                    if (resetIndividualEusHiChipCommands.Any())
                    {
                        await context.ExecutionContext.ExecuteHiCommandsAsync(resetIndividualEusHiChipCommands, false).ConfigureAwait(false);
                        // The cache and the pending commands are cleaned only after the HI
                        // commands have executed.
                        context.ExecutionContext.ClearEusCache(eusNames);
                        RemoveEusFromBackgroundPersistChipCommands(context, eusNames);
                    }
                }
                else
                {
                    logger?.Info($"EUS not cleared as the EUS reset commands are not available", "ClearEus");
                }
            }

            return new ClearEusChipCommand();
        }

        /// <summary>
        /// Edits the pending commands in place. Only BackgroundPersistChipCommands with non-null
        /// EndUserSettings are considered, and if there are none the method returns early.
        /// </summary>
        private void RemoveEusFromBackgroundPersistChipCommands(CommandProcessorParamsOperation context, IEnumerable<string> eusNames)
        {
            BackgroundPersistChipCommand[] backgroundPersistChipCommands = Array.Empty<BackgroundPersistChipCommand>();

            if (context.CommunicationQueue.TryGetPendingBackgroundCommands(context.ExecutionContext.Port, out var backgroundChipCommands))
            {
                backgroundPersistChipCommands = backgroundChipCommands
                                               .Where(x => x is BackgroundPersistChipCommand)
                                               .Select(x => x as BackgroundPersistChipCommand)
                                               .Where(x => x.EndUserSettings != null).ToArray();

                if (!backgroundPersistChipCommands.Any())
                {
                    return;
                }

                if (eusNames == null)
                {
                    // With no names, every such command loses all of its EUS.
                    backgroundPersistChipCommands.ForEach(x => x.EndUserSettings = null);
                    logger?.Debug(() => $"All EUS removed from {backgroundPersistChipCommands.Length} BackgroundPersistChipCommand(s)");
                }
                else
                {
                    foreach (BackgroundPersistChipCommand backgroundPersistChipCommand in backgroundPersistChipCommands)
                    {
                        List<EndUserSettings> matchingEusSettings = new List<EndUserSettings>();
                        foreach (EndUserSettings endUserSettings in backgroundPersistChipCommand.EndUserSettings)
                        {
                            // Keeps the keys that are not being cleared. For example, Values {A:1,
                            // B:2} with eusNames [A] becomes {B:2}; with [A, B] nothing remains
                            // and the whole EndUserSettings entry is dropped.
                            Dictionary<string, object> eusValuesToKeep = endUserSettings.Values.Where(x => !eusNames.Contains(x.Key))
                                                                    .ToDictionary(x => x.Key, x => x.Value);

                            if (eusValuesToKeep.Any())
                            {
                                endUserSettings.Values = eusValuesToKeep;
                                matchingEusSettings.Add(endUserSettings);
                            }
                        }

                        // A command left with no entries gets null rather than an empty list.
                        backgroundPersistChipCommand.EndUserSettings = matchingEusSettings.Any() ? matchingEusSettings : null;
                    }

                    logger?.Debug(() => $"EUS: [{string.Join(", ", eusNames)}] removed from {backgroundPersistChipCommands.Length} BackgroundPersistChipCommand(s)");
                }
            }
        }
    }
}

/*
 * Reads fitting-system data: the end-user settings of the requested scopes plus a set of
 * memory-map variables, fetched together in one device read. ReadFittingSystemData asks the HI for
 * EUS scope info and expands it with CreateGetEndUserSettings into one EndUserSettings per scope
 * instance, filtered by IsScopeRequested. It then resolves the input keys through the memory map
 * and reads everything with a single ReadAsync. Finally it returns the variables as a dictionary
 * and the settings grouped by CreateFullEusSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.Ninjago;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.MetaxRuntimeModel.Util;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class GetFittingSystemDataChipCommandProcessor : OperationChipCommandProcessor
    {
        /// <summary>
        /// Keys used in the dictionaries of the EUS scope info returned by the HI command.
        /// </summary>
        private const string scopesTag = "scopes";
        private const string countTag = "count";
        private const string accessTag = "access";
        private const string nameTag = "name";

        public override Type ChipCommandType { get; } = typeof(GetFittingSystemDataChipCommand);

        internal override Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams,
            ChipCommand chipCommand)
        {
            var fittingSystemCommand = (GetFittingSystemDataChipCommand)chipCommand;
            return ReadFittingSystemData(commandParams, fittingSystemCommand.Input, fittingSystemCommand.RequestedEndUserSettingScopes);
        }

        private static async Task<ChipCommand> ReadFittingSystemData(CommandProcessorParamsOperation context, IReadOnlyDictionary<string, object> input, string[] requestedScopes)
        {
            var (success, eusRead) =
                await context.ExecutionContext.TryExecuteHiCommandAsync("end_user_settings.get_eus_scope_info", null)
                    .ConfigureAwait(false);
            // Settings are left null when the HI command fails or returns nothing; the variable
            // read below still proceeds.
            IEnumerable<EndUserSettings>? endUserSettings = success && eusRead != null ? CreateGetEndUserSettings(eusRead["scope_info"] as IDictionary<string, object>, requestedScopes) : null;
            var variableList = new List<IVariable>();
            if (input != null)
            {
                foreach (var inputVariable in input)
                {
                    // Only the key names the variable to read; the value supplied in input is not
                    // used.
                    IVariable? variableReference = context.MemoryMapContainer.SelectVariable(inputVariable.Key);
                    variableList.Add(variableReference);
                }
            }

            // The device read is skipped when there is nothing to read, for example when no scope
            // matched and input was null or empty.
            if (endUserSettings?.Any() == true || variableList.Any())
            {
                await context.ExecutionContext.ReadAsync(endUserSettings, variableList.ToArray()).ConfigureAwait(false);
            }

            // A failed HI command gives an empty settings dictionary. A successful command with a
            // null result passes null to CreateFullEusSettings, which also yields an empty
            // dictionary.
            var eusSettings = !success ? new Dictionary<string, object>() : CreateFullEusSettings(endUserSettings);

            return new GetFittingSystemDataChipCommand
            {
                Input = (Dictionary<string, object>)variableList.ConvertToDictionary(),
                EndUserSettings = eusSettings,
            };
        }

        private static IEnumerable<EndUserSettings> CreateGetEndUserSettings(IDictionary<string, object>? eusScopeInfo, string[] requestedScopes)
        {
            if (!eusScopeInfo!.TryGetValue(scopesTag, out var scopesEntry) || scopesEntry == null)
            {
                throw new ArgumentNullException(nameof(eusScopeInfo), "Scopes are missing from the EUS scope info");
            }
            var scopes = scopesEntry as object[];
            if(scopes == default)
            {
                throw new ArgumentException($"Unexpected type for the EUS scope root in EUS info. Expected type object[], actual type {scopesEntry.GetType().Name}");
            }

            var eusScopes = scopes.FirstOrDefault() as object[];
            if (eusScopes == default)
            {
                throw new ArgumentException($"Unexpected type for the EUS scopes in EUS info. Expected type object[], actual type {scopes.FirstOrDefault()?.GetType().Name}");
            }

            // A null requestedScopes keeps every scope, while an empty array keeps none.
            eusScopes = requestedScopes != null ? eusScopes.Where(s => IsScopeRequested(s, requestedScopes)).ToArray() : eusScopes;
            var endUserSettings = new List<EndUserSettings>();
            foreach (var eusScope in eusScopes)
            {
                var scopeInfo = (Dictionary<string, object>)eusScope;
                // count is the number of instances of the scope. For example, count 3 yields three
                // entries with indices 0, 1 and 2 that share the scope's access and name. A
                // missing key or a non-integer count throws.
                var scopeSize = int.Parse(scopeInfo[countTag].ToString());
                for (var index = 0; index < scopeSize; index++)
                {
                    // Each entry starts with an empty values dictionary; the values reported at
                    // the end are read from these entries after ReadAsync.
                    endUserSettings.Add(new EndUserSettings(scopeInfo[accessTag].ToString(), (RamLocation)0, scopeInfo[nameTag].ToString(), index, new Dictionary<string, object>()));
                }
            }

            return endUserSettings;
        }

        /// <summary>
        /// Matches a scope entry by its name value. Entries that are not dictionaries or have no
        /// name are filtered out.
        /// </summary>
        private static bool IsScopeRequested(object scopeElement, string[] requestedScopes)
        {
            if (scopeElement is Dictionary<string, object> eusInfo
                    && eusInfo.TryGetValue(nameTag, out var scopeName))
            {
                return requestedScopes.Contains(scopeName);
            }
            return false;
        }

        /// <summary>
        /// Groups entries by Scope. The global scope maps straight to its single entry's Values,
        /// and Single throws InvalidOperationException if there is more than one. Any other scope
        /// maps to a dictionary keyed by scope name and a 1-based suffix in list order. For
        /// example, two program entries give {program: {program_1: values0, program_2: values1}}.
        /// </summary>
        private static IReadOnlyDictionary<string, object> CreateFullEusSettings(IEnumerable<EndUserSettings>? endUserSettings)
        {
            var eusSettings = new Dictionary<string, object>();
            if (endUserSettings != null)
            {
                var eusScopeGroups = endUserSettings.GroupBy(e => e.Scope);
                foreach (var eusScopeGroup in eusScopeGroups)
                {
                    var scopeValues = new Dictionary<string, object>();
                    if (eusScopeGroup.Key == "global")
                    {
                        eusSettings.Add(eusScopeGroup.Key, eusScopeGroup.Single().Values);
                    }
                    else
                    {
                        var eusScopes = eusScopeGroup.ToArray();
                        for (var index = 0; index < eusScopes.Length; index++)
                        {
                            scopeValues.Add($"{eusScopeGroup.Key}_{index + 1}", eusScopes[index].Values);
                        }

                        eusSettings.Add(eusScopeGroup.Key, scopeValues);
                    }
                }
            }

            return eusSettings;
        }
    }
}

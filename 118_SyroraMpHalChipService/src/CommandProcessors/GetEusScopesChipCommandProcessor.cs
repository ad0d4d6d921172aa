/*
 * Lists the names of the end-user-setting scopes by running the HI command that returns EUS scope
 * info and walking its nested result. The response must hold scope_info, whose scopes entry is an
 * array whose first element is itself an array of dictionaries, each carrying a name. A null
 * response yields an empty list, while an unexpected shape raises ArgumentNullException or
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class GetEusScopesChipCommandProcessor : OperationChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(GetEusScopesChipCommand);

        internal override Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams,
            ChipCommand chipCommand)
        {
            return ReadEusScopes(commandParams);
        }

        private static async Task<ChipCommand> ReadEusScopes(CommandProcessorParamsOperation context)
        {
            var (success, eusRead) =
                await context.ExecutionContext.TryExecuteHiCommandAsync("end_user_settings.get_eus_scope_info", null)
                    .ConfigureAwait(false);
            // Only a null response is checked here; the success flag is not consulted.
            var scopes = eusRead == null ? Array.Empty<string>() : ExtractScopes(eusRead["scope_info"] as IDictionary<string, object>);
            return new GetEusScopesChipCommand
            {
                Scopes = scopes
            };
        }

        /// <summary>
        /// Example: scopes = [[{name: "global"}, {name: "program"}]] gives ["global", "program"].
        /// </summary>
        private static IEnumerable<string> ExtractScopes(IDictionary<string, object>? eusScopeInfo)
        {
            if (eusScopeInfo!["scopes"] == null)
            {
                throw new ArgumentNullException(nameof(eusScopeInfo), $"The EUS scopes are null");
            }

            var scopes = eusScopeInfo!["scopes"] as object[];
            if(scopes == null)
            {
                throw new ArgumentException($"Unexpected type for the EUS scope root in EUS info. Expected type object[], actual type {eusScopeInfo!["scopes"].GetType().Name}");
            }

            // Only the first element of scopes is read. With an empty scopes array, FirstOrDefault
            // returns null and the exception below is thrown.
            var eusScopes = scopes.FirstOrDefault() as object[];
            if (eusScopes == null)
            {
                throw new ArgumentException($"Unexpected type for the EUS scopes in EUS info. Expected type object[], actual type {Enumerable.FirstOrDefault(scopes)?.GetType().Name}");
            }
            var scopeList = new List<string>();
            foreach (var eusScope in eusScopes)
            {
                // Each element must be a Dictionary<string, object> or the cast throws
                // InvalidCastException. Its name value is rendered with ToString.
                var scopeInfo = (Dictionary<string, object>)eusScope;
                scopeList.Add(scopeInfo["name"].ToString());
            }

            return scopeList;
        }
    }
}

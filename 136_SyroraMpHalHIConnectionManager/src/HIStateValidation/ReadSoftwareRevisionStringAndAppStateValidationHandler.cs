/*
 * First step of the online and fitting ID validation chains: reads the instrument's software
 * revision string and its app state and stores both in the shared request data for the handlers
 * after it. Two chip commands go out in one batch: a read of a Bluetooth characteristic, and an HI
 * command package running detect_info.get_app_state that closes the HI session afterwards. The
 * revision bytes are decoded as UTF-8, and the app state is the AdditionalDetectInformation
 * dictionary nested in the command output.
 */
namespace Syrora.MpHal.HIConnectionManager.HIStateValidation
{
    using System.Collections.Generic;
    using System.Text;
    using System.Threading.Tasks;
    using Syrora.MpHal.ChipService;
    using Syrora.MpHal.ChipService.ChipCommands;
    using Syrora.MpHal.ChipService.ChipCommands.LegacyRemoteControl;
    using System.Linq;

    /// <summary>
    /// Implements the handler to read software revision string to validate HI state.
    /// </summary>
    public class ReadSoftwareRevisionStringAndAppStateValidationHandler : HIStateValidationHandlerBase<HIStateValidationArgs>
    {
        private readonly Syrora.MpHal.ChipService.IChipService chipService;

        /// <summary>
        /// Creates a new instance of the ReadSoftwareRevisionStringAndAppStateValidationHandler.
        /// </summary>
        /// <param name="chipService">Chip service instance.</param>
        public ReadSoftwareRevisionStringAndAppStateValidationHandler(Syrora.MpHal.ChipService.IChipService chipService)
        {
            this.chipService = chipService;
        }

        /// <summary>
        /// Handles the read software revision validation request.
        /// </summary>
        /// <param name="request">The validation request.</param>
        public override async Task HandleAsync(HIStateValidationArgs request)
        {
            request.HIStateValidatedData = request.HIStateValidatedData ?? new HIStateValidatedData();

            var (softwareRevisionString, appState) = await this.GetSoftwareRevisionStringAndAppStateAsync(this.chipService, request.SessionId, request.Port).ConfigureAwait(false);
            request.HIStateValidatedData.SoftwareRevisionString = softwareRevisionString;
            request.HIStateValidatedData.AppState = appState;

            await base.HandleAsync(request).ConfigureAwait(false);
        }

        private async Task<(string softwareRevisionString,Dictionary<string,object> appState)> GetSoftwareRevisionStringAndAppStateAsync(IChipService chipService, string sessionId, string port)
        {
            // The medium parameters choose the UUID form: an "iOS" medium gets the 16-bit short
            // IDs, any other the full 128-bit form built on the Bluetooth base UUID. 180A and 2A28
            // are the standard Device Information service and its Software Revision String
            // characteristic.
            var parameters = await chipService.RetrieveMediumParameterAsync(sessionId).ConfigureAwait(false);
            var readSoftwareRevisionChipCommand = new ReadFromCharacteristicChipCommand()
            {
                SessionId = sessionId,
                Port = port,
                ServiceUid = parameters.ProgrammingMediumType == "iOS" ? "180A" : "0000180A-0000-1000-8000-00805F9B34FB",
                CharacteristicsUid = parameters.ProgrammingMediumType == "iOS" ? "2A28" : "00002A28-0000-1000-8000-00805F9B34FB"
            };
      
            // No minimum session is required for the app state query, and the HI session is closed
            // once it has run.
            var getAppStateCommand = new HICommandPackageChipCommand
            {
                Commands = new HIChipCommand[]
                {
                    new HIChipCommand(true, false)
                    {
                        // The empty Output dictionary is filled through the chip service; its
                        // "data" entry is read below.
                        CommandName = "detect_info.get_app_state",
                        Input = null,
                        Output = new Dictionary<string, object>()
                    },
                },
                MinimumRequiredSession = SessionType.None,
                PostExecutionHiSessionBehaviour = PostExecutionHiSessionBehaviour.CloseHiSession,
            };

            // Order matters: the revision string is read back by position from index 0, while the
            // app state is found by command name.
            var responseCommands = await chipService.ExecuteChipCommandsAsync(sessionId, port, new ChipCommand[]
                { readSoftwareRevisionChipCommand, getAppStateCommand }).ConfigureAwait(false);

            // If index 0 is not a ReadFromCharacteristicChipCommand, the as cast gives null and
            // the conversion throws on the Data access.
            return (ConvertSoftwareRevisionStringFromByteArray(responseCommands[0] as ReadFromCharacteristicChipCommand), ExtractAppStateFromResponseCommands(responseCommands));
        }

        private static string ConvertSoftwareRevisionStringFromByteArray(ReadFromCharacteristicChipCommand readSoftwareRevisionCommand)
        {
            if (readSoftwareRevisionCommand.Data != null)
            {
                return Encoding.UTF8.GetString(readSoftwareRevisionCommand.Data);
            }

            // A read with no data gives an empty string, which then only matches an empty expected
            // revision in SoftwareRevisionStringValidationHandler.
            return string.Empty;
        }

        private static Dictionary<string, object> ExtractAppStateFromResponseCommands(ChipCommand[] responseCommands)
        {
            var _hicommandPackageChipCommands = responseCommands.Where(x => x.Name.Equals(nameof(HICommandPackageChipCommand))).Select(x => x as HICommandPackageChipCommand);
            // Takes the first command of the first package that ran get_app_state; if no package
            // did, FirstOrDefault gives null and the Commands access throws.
            var hiChipCommand = _hicommandPackageChipCommands.FirstOrDefault(x => x.Commands.Any(y => y.CommandName == "detect_info.get_app_state")).Commands
                .FirstOrDefault();

            // The indexer throws KeyNotFoundException when the output has no "data" entry; a value
            // of another type becomes null and the next lookup throws.
            var hiChipCommandOutputData = hiChipCommand.Output["data"] as Dictionary<string, object>;

            var additionalDetectInformation = hiChipCommandOutputData["AdditionalDetectInformation"] as Dictionary<string, object>;

            // Null when AdditionalDetectInformation is not a string-to-object dictionary.
            return additionalDetectInformation;
        }
    }
}

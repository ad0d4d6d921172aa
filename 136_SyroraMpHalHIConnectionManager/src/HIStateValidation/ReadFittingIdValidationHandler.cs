/*
 * Validation step that reads the instrument's fitting ID and stores it in the shared request data
 * for the fitting ID check. It sends one three-command batch to the chip service, requiring at
 * least an HiEstablished session, reading one HIID variable and then closing the session, and
 * converts the returned number array to a Guid. In the factory's online chain it runs after the
 * app state check and before FittingIdValidationHandler.
 */
namespace Syrora.MpHal.HIConnectionManager.HIStateValidation
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Syrora.MpHal.ChipService;
    using Syrora.MpHal.ChipService.ChipCommands;

    /// <summary>
    /// Implements the handler for reading the fitting ID to validate HI state.
    /// </summary>
    public class ReadFittingIdValidationHandler : HIStateValidationHandlerBase<HIStateValidationArgs>
    {
        private readonly Syrora.MpHal.ChipService.IChipService chipService;

        /// <summary>
        /// Creates a new instance of the ReadFittingIdValidationHandler.
        /// </summary>
        /// <param name="chipService">Chip service instance.</param>
        public ReadFittingIdValidationHandler(Syrora.MpHal.ChipService.IChipService chipService)
        {
            this.chipService = chipService;
        }

        /// <summary>
        /// Handles the read fitting Id validation request.
        /// </summary>
        /// <param name="request">The validation request.</param>
        public override async Task HandleAsync(HIStateValidationArgs request)
        {
            // Created here only if no earlier handler in the chain did, so values stored by
            // earlier steps are kept.
            request.HIStateValidatedData = request.HIStateValidatedData ?? new HIStateValidatedData();

            var fittingId = await this.GetFittingIdAsync(this.chipService, request.SessionId, request.Port, request.ValidateHIStateArgs).ConfigureAwait(false);

            request.HIStateValidatedData.FittingId = fittingId;

            await base.HandleAsync(request).ConfigureAwait(false);
        }

        private async Task<Guid> GetFittingIdAsync(IChipService chipService, string sessionId, string port, ValidateHIStateArgs args)
        {
            // Requires at least an HiEstablished session before the read that follows.
            var setRequireHiEstablishSessionBehaviourToHiEstablished = new HICommandPackageChipCommand
            {
                PostExecutionHiSessionBehaviour = PostExecutionHiSessionBehaviour.PointerToHiSession,
                MinimumRequiredSession = SessionType.HiEstablished
            };

            // The HIID version comes from the caller's validation arguments, so it must fit the
            // instrument's HIID layout.
            var readFittingIdCommand = new ReadHiidChipCommand
            {
                HiidVersion = args.HiidVersion,
                HiidVariableNames = new[]
                {
                    "hiid_pack.application_staging_xble.FittingID"
                }
            };

            // Closes the HI session after the read, so the batch leaves no session open.
            var releaseFunctionCommand = new HICommandPackageChipCommand
            {
                PostExecutionHiSessionBehaviour = PostExecutionHiSessionBehaviour.CloseHiSession
            };

            // The three commands go out in one call and in this order; the response array is
            // searched by name, not by position.
            var responseCommands = await chipService.ExecuteChipCommandsAsync(sessionId, port, new ChipCommand[] { setRequireHiEstablishSessionBehaviourToHiEstablished, readFittingIdCommand, releaseFunctionCommand })
                .ConfigureAwait(false);

            return ExtractFittingIdFromResponseCommands(responseCommands);
        }

        private static Guid ExtractFittingIdFromResponseCommands(ChipCommand[] responseCommands)
        {
            var _readHiidChipCommands = responseCommands.Where(x => x.Name.Equals(nameof(ReadHiidChipCommand))).Select(x => x as ReadHiidChipCommand);
            // The first read command whose values hold the fitting ID key supplies the value; it
            // is null when none does or when the value is not a double array.
            var result = _readHiidChipCommands.FirstOrDefault(x => x.HiidVariableValues.Any(y => y.Key == "hiid_pack.application_staging_xble.FittingID"))?.HiidVariableValues["hiid_pack.application_staging_xble.FittingID"] as double[];
            // Convert.ToByte rounds each number, for example 200.4 to 200, and throws
            // OverflowException outside 0 to 255.
            var bytes = result?.Select(value => Convert.ToByte(value, CultureInfo.InvariantCulture)).ToArray();

            if (bytes == null)
            {
                // An absent value yields Guid.Empty instead of an exception.
                return Guid.Empty;
            }

            // The Guid constructor needs exactly 16 bytes and throws ArgumentException for any
            // other length.
            return new Guid(bytes);
        }
    }
}

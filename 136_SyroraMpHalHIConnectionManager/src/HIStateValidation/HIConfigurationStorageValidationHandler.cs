/*
 * Rejects validation when the chip service reports settings already stored for the instrument in
 * this session, which this handler treats as an incomplete remote fitting. It builds a minimal
 * InstrumentDetails that holds only the caller's serial number, asks the chip service, and on a
 * positive answer sets IncompleteRemoteFitting, clears Success and throws ArgumentException.
 * Otherwise it records false and continues the chain.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.HIConnectionManager.HIStateValidation
{
    public class HIConfigurationStorageValidationHandler : HIStateValidationHandlerBase<HIStateValidationArgs>
    {
        private readonly IChipService chipService;

        public HIConfigurationStorageValidationHandler(IChipService chipService)
        {
            this.chipService = chipService;
        }

        public override async Task HandleAsync(HIStateValidationArgs request)
        {
            request.ValidateHIStateResult = request.ValidateHIStateResult ?? new ValidateHIStateResult();
            // Only the serial number is filled in, under its HIID property key; no other detail
            // fields are set for this lookup.
            var instrumentDetails = new InstrumentDetails
            {
                HiidData = new HiidData
                {
                    Properties = new Dictionary<string, object>
                    {
                        { "HIID.SerialNumbers.serial_number", request.ValidateHIStateArgs.SerialNumber }
                    }
                }
            };
            if (chipService.HasStoredSettingsForInstrument(request.SessionId, instrumentDetails, true))
            {
                request.ValidateHIStateResult.Success = false;
                request.ValidateHIStateResult.IncompleteRemoteFitting = true;
                throw new ArgumentException("Incomplete Remote Fitting session found.");
            }
            // Set explicitly so a passing run reports false rather than leaving the flag at its
            // default.
            request.ValidateHIStateResult.IncompleteRemoteFitting = false;

            await base.HandleAsync(request).ConfigureAwait(false);
        }
    }
}

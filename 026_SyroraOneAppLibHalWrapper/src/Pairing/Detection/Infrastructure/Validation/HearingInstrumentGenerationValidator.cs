/*
 * Rejects an instrument group when either present instrument reports a final image version below
 * 5.0.0; missing instruments and missing versions pass.
 */
using System;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Validation;

internal sealed class HearingInstrumentGenerationValidator : IHearingInstrumentGenerationValidator
{
    private static readonly Version _minFinalImageVersion = new (5, 0, 0);

    public bool IsValid(InstrumentsGroup instrumentGroup)
    {
        // Left is checked first, and a failure there returns without examining the right.
        if (!IsFinalImageVersionCorrect(instrumentGroup.Left))
        {
            return false;
        }
        
        if (!IsFinalImageVersionCorrect(instrumentGroup.Right))
        {
            return false;
        }

        return true;
    }

    private bool IsFinalImageVersionCorrect(IHearingInstrument? hearingInstrument)
    {
        var finalImageVersion = hearingInstrument?.IdentificationData.FinalImageVersion;
        if (finalImageVersion != null && finalImageVersion < _minFinalImageVersion)
        {
            return false;
        }

        return true;
    }
}

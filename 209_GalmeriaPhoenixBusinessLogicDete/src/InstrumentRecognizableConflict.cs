/*
 * Treats an instrument that is missing or lacks a HipcConfiguration as unrecognizable, and reports
 * it as IncorrectFittingSoftwareVersion.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

internal class InstrumentRecognizableConflict : IDetectionConflict
{
    private readonly PhoenixCompleteInstrument phoenixInstrument;

    public InstrumentRecognizableConflict(PhoenixCompleteInstrument phoenixInstrument)
    {
        this.phoenixInstrument = phoenixInstrument;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
    {
        conflictsFound = [ConnectConflictType.IncorrectFittingSoftwareVersion];
        // Unlike the other checks, a null instrument counts as a conflict here.
        return phoenixInstrument?.HipcConfiguration == null;
    }

    public bool ShouldProceed => false;
}

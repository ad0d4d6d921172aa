/*
 * Checks whether the instrument detected on one side matches the instrument type recorded in the
 * session for that side. Both sides being absent counts as a match. Exactly one side being absent
 * counts as a conflict. Otherwise the configurations are compared while ignoring the release
 * package.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

internal class SameInstrumentTypeConflict : IDetectionConflict
{
    private readonly SessionData sessionData;
    private readonly PhoenixCompleteInstrument phoenixInstrument;
    private readonly StrictSide side;

    public SameInstrumentTypeConflict(
        SessionData sessionData, 
        PhoenixCompleteInstrument phoenixInstrument, 
        StrictSide side)
    {
        this.sessionData = sessionData;
        this.phoenixInstrument = phoenixInstrument;
        this.side = side;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictTypes)
    {
        // The out value is set before any check, so callers get it whether or not a conflict is
        // reported.
        conflictTypes = new[] { ConnectConflictType.SameInstrumentType };

        var session = sessionData.InstrumentSelection.Value(side);
        // If neither the session key nor the detected configuration yields a style, nothing can be
        // compared.
        if (session?.InstrumentKey?.Style() == null && phoenixInstrument?.HipcConfiguration?.Style() == null)
        {
            return false;
        }

        // Only one of the two is present.
        if ((phoenixInstrument == null && session != null) || (phoenixInstrument != null && session == null))
        {
            return true;
        }

        return !Utils.SameInstrumentType(phoenixInstrument?.HipcConfiguration, session?.InstrumentKey);
    }

    /// <summary>
    /// Constant false, unlike the side and smart-speaker conflicts.
    /// </summary>
    public bool ShouldProceed => false;
}

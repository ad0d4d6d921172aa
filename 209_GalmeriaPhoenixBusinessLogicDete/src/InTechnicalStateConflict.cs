/*
 * Flags an instrument whose dynamic state text contains "TECHNICAL", ignoring case, as an
 * InTechnicalState conflict that still lets detection proceed.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

internal class InTechnicalStateConflict : IDetectionConflict
{
    private PhoenixCompleteInstrument? phoenixInstrument;

    public InTechnicalStateConflict(PhoenixCompleteInstrument? phoenixInstrument)
    {
        this.phoenixInstrument = phoenixInstrument;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
    {
        // The list is filled before the check, so it holds InTechnicalState even when false is
        // returned; callers should read it only on true.
        conflictsFound = new List<ConnectConflictType>() { ConnectConflictType.InTechnicalState };

        return this.IsInTechnicalState();
    }

    public bool ShouldProceed => true;

    private bool IsInTechnicalState()
    {
        // A missing instrument or state means no conflict; e.g. "Technical Mode" upper-cases to a
        // match.
        if (this.phoenixInstrument?.DynamicState is null)
        {
            return false;
        }

        return this.phoenixInstrument.DynamicState.ToUpperInvariant().Contains("TECHNICAL");
    }
}

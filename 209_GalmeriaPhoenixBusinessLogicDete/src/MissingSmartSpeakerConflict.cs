/*
 * Reports MissingSmartSpeaker when the instrument's smart speaker module data is in the
 * AttachedNotRecognized state. A missing instrument, missing module data or any other state yields
 * no conflict.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

internal class MissingSmartSpeakerConflict : IDetectionConflict
{
    private readonly PhoenixCompleteInstrument phoenixInstrument;

    public MissingSmartSpeakerConflict(PhoenixCompleteInstrument phoenixInstrument)
    {
        this.phoenixInstrument = phoenixInstrument;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
    {
        // The out list is set before the check and stays set when false is returned.
        conflictsFound = [ConnectConflictType.MissingSmartSpeaker];

        return this.HasMissingSmartSpeaker();
    }

    private bool HasMissingSmartSpeaker()
    {
        if (this.phoenixInstrument is null)
        {
            return false;
        }

        SmartSpeakerModuleData? smartSpeakerModule = this.phoenixInstrument.SmartSpeakerModuleData;
        if (smartSpeakerModule is null)
        {
            return false;
        }

        // Other speaker states, including ones where the speaker is attached and working, are not
        // treated as missing.
        if (smartSpeakerModule.State == SmartSpeakerState.AttachedNotRecognized)
        {
            return true;
        }

        return false;
    }

    public bool ShouldProceed => false;
}

/*
 * Reports PortDifferentThanSmartSpeakerSide and stops detection when a smart speaker that is
 * attached and working sits on a physical side different from the side derived from the
 * instrument's connection port.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

internal class InstrumentPortDifferentThanSmartSpeakerSideConflict : IDetectionConflict
{
    private readonly PhoenixCompleteInstrument phoenixInstrument;
    private readonly MediumConnectionSession mediumConnection;

    public InstrumentPortDifferentThanSmartSpeakerSideConflict(MediumConnectionSession mediumConnection, PhoenixCompleteInstrument phoenixInstrument)
    {
        this.mediumConnection = mediumConnection;
        this.phoenixInstrument = phoenixInstrument;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
    {
        // The out list is filled up front, whatever the result.
        conflictsFound = [ConnectConflictType.PortDifferentThanSmartSpeakerSide];
        return this.HasPortDifferentThanSmartSpeakerSide();
    }

    private bool HasPortDifferentThanSmartSpeakerSide()
    {
        // Missing module data, a speaker that is not attached and working, or a null port all
        // yield false; the && chain short-circuits, so Utils.Convert only runs with a non-null
        // port.
        if (phoenixInstrument?.SmartSpeakerModuleData == null)
        {
            return false;
        }

        return
            phoenixInstrument.SmartSpeakerModuleData.State.IsSmartSpeakerAttachedAndWorking() &&
            phoenixInstrument.Port != null &&
            Utils.Convert(mediumConnection, phoenixInstrument.Port) != phoenixInstrument.SmartSpeakerModuleData.PhysicalSide;
    }

    public bool ShouldProceed => false;
}

/*
 * Builds the program transfer map from source to target. The Off slot always maps to each side's
 * first source program. Source slots are then visited in order, and the transferable ones are
 * packed into consecutive target slots. A source slot moves to a side only if that side still has
 * a free target slot, the target offers the source program's rationale, and the target can host a
 * program with the same name on that side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine;

/// <summary>
/// Maps the programs from source to target instruments
/// </summary>
[Export(new Type[] { typeof(IProgramTransferMapper)}, IsSingleton = true)]
public class ProgramTransferMapper : IProgramTransferMapper
{
    private readonly IProgramEngine programEngine;
    private readonly IRationaleAvailabilityChecker rationaleAvailabilityChecker;

    /// <summary>
    /// Default constructor for importing.
    /// </summary>
    /// <param name="programEngine"></param>
    /// <param name="rationaleAvailabilityChecker"></param>
    [ImportingConstructor]
    public ProgramTransferMapper(IProgramEngine programEngine, IRationaleAvailabilityChecker rationaleAvailabilityChecker)
    {
        this.programEngine = programEngine;
        this.rationaleAvailabilityChecker = rationaleAvailabilityChecker;
    }

    /// <inheritdoc />
    public ProgramTransferMap GetProgramSpecificSettingsTransferMap(SessionData sourceSessionData, SessionData targetSessionData)
    {
        var programs = programEngine.GetCurrentConfiguration(sourceSessionData);

        var map = new Dictionary<ProgramId, SourceProgramTransferInfo>();
        var availableTargetPrograms = programEngine.GetAvailablePrograms(targetSessionData);

        var targetAvailableRationales = targetSessionData.InstrumentSelection.Select(selectionData => rationaleAvailabilityChecker.GetAvailableInstrumentRationales(selectionData.InstrumentKey));
        var maxNumberOfSlots = targetSessionData.InstrumentSelection.Select((side, a) => programEngine.GetMaxNumberOfSlots(targetSessionData, side));

        map[ProgramId.Off] = new SourceProgramTransferInfo(ProgramId.Off, programs.Select(x => x.Programs.FirstOrDefault()));

        var currentSlotOnTarget = 1;
        // The loop bound comes from the target's larger per-side slot count, so source slots
        // beyond it are never examined.
        for (var i = 1; i < Math.Max(maxNumberOfSlots.Left, maxNumberOfSlots.Right); i++)
        {
            // A side with fewer source programs than i yields null for that slot.
            var slotConfig = programs.Select(programs => programs.Programs.Length <= i ? null : programs.Programs[i]);
            var transferrableSides = slotConfig.Select((side, config) =>
                (currentSlotOnTarget < maxNumberOfSlots.Value(side)) & targetAvailableRationales.Value(side).Contains(rationaleAvailabilityChecker.GetProgramRationaleName(sourceSessionData.InstrumentSelection.Value(side), (ProgramId)i)) & availableTargetPrograms.Any(ap => ap.PossibleSides.Contains(side) && ap.ProgramValue.Name == config.ProgramValue.Name));

            // Skipped slots leave no gap: if source slot 2 fails on both sides, source slots 1 and
            // 3 land on target slots 1 and 2.
            if (transferrableSides.Left || transferrableSides.Right)
            {
                // A side that failed the test gets null, so one-sided slots stay possible.
                var transferrableConfig = slotConfig.Select((side, slotConfig) => transferrableSides.Value(side) ? slotConfig : null);
                map[(ProgramId)currentSlotOnTarget] = new SourceProgramTransferInfo((ProgramId)i, transferrableConfig);
                currentSlotOnTarget++;
            }
        }

        return new ProgramTransferMap(map);
    }
}

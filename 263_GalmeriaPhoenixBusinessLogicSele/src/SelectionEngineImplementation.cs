/*
 * Copies one side's instrument configuration from one session to another and repairs acoustic
 * options that no longer fit an instrument. A copy first works on a copy of the source session and
 * removes the programs that the restore-settings service reports as incompatible with the
 * destination instrument. It then converts both sessions to service data, delegates the copy, and
 * merges the results back. Acoustic repair asks the HIPC model which acoustics the fitting level
 * allows and writes all five options back only when each is valid or has exactly one allowed
 * replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService.RestoreSettingsService;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine;

[Export(typeof(ISelectionEngine), IsSingleton = true)]
public class SelectionEngineImplementation : ISelectionEngine
{
    /// <summary>
    /// Model queried for the acoustics and attachment methods allowed for a device configuration.
    /// </summary>
    private readonly IQueryHipcModel hipcModel;
    private readonly IRestoreSettingsService restoreSettingsService;
    private readonly IQueryVariabilityModel variabilityModel;
    private readonly IIncompatibleProgramsHandler incompatibleProgramsHandler;
    private readonly IProgramEngine programEngine;

    [ImportingConstructor]
    internal SelectionEngineImplementation(
        IQueryHipcModel hipcModel,
        IRestoreSettingsService restoreSettings,
        IQueryVariabilityModel variabilityModel,
        IIncompatibleProgramsHandler incompatibleProgramsHandler,
        IProgramEngine programEngine)
    {
        this.hipcModel = hipcModel;
        restoreSettingsService = restoreSettings;
        this.variabilityModel = variabilityModel;
        this.incompatibleProgramsHandler = incompatibleProgramsHandler;
        this.programEngine = programEngine;
    }

    public bool CopyInstrumentConfiguration(SessionData sourceSessionData, SessionData destinationSessionData, StrictSide side, bool performBinauralSynchronization = true)
    {
        if (destinationSessionData.InstrumentSelection?.Value(side) == null)
        {
            return false;
        }

        if (sourceSessionData.InstrumentSelection?.Value(side) == null)
        {
            return false;
        }

        // From here on, deletions and merges on the source act on the object returned by Copy, not
        // on the caller's reference.
        sourceSessionData = sourceSessionData.Copy();

        var programsData = new ProgramsData
        {
            SourceProgramSetups = sourceSessionData.InstrumentSelection.Value(side).Programs.ProgramSetups,
            DestinationInstrument = destinationSessionData.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration()
        };
        // The destination instrument decides which source programs are incompatible.
        var programsToDelete = restoreSettingsService.GetIncompatiblePrograms(programsData);
        // Removes these programs before conversion so the service never receives them.
        DeleteProgramsIncompatibleWithDestinationInstruments(side, programsToDelete, sourceSessionData, destinationSessionData);

        var serviceSourceData = DataConverters.ToCopyInstrumentConfigurationData(sourceSessionData);
        var serviceDestinationData = DataConverters.ToCopyInstrumentConfigurationData(destinationSessionData);

        var result = restoreSettingsService.CopyInstrumentConfiguration(
            serviceSourceData, serviceDestinationData,
            side,
            performBinauralSynchronization);

        // The service works on the converted objects, so any changes it makes reach the sessions
        // only through these merges.
        DataConverters.MergeToSessionData(serviceSourceData, sourceSessionData);
        DataConverters.MergeToSessionData(serviceDestinationData, destinationSessionData);

        // False only for a missing selection on either side; otherwise the service's own result.
        return result;
    }

    public void ResolveIncorrectlyMergedAcoustics(HipcConfiguration instrument)
    {
        var fittingLevel = instrument.FittingLevel();
        // Without a fitting level no acoustics can be looked up, so the instrument is left
        // unchanged.
        if (string.IsNullOrEmpty(fittingLevel))
        {
            return;
        }

        var earpiece = instrument.Earpiece();
        var hook = instrument.Hook();
        var vent = instrument.Vent();
        var tubing = instrument.Tubing();
        var attachmentMethod = instrument.AttachmentMethod();
        var availableAcoustics = hipcModel.GetAvailableAcoustics(instrument.ToHearingDeviceConfiguration(), fittingLevel);
        var earpieceRelation = availableAcoustics.AvailableEarpieces.SingleOrDefault(x => x.Earpiece == earpiece);
        // An earpiece the model does not list for this fitting level leaves every option as it
        // was.
        if (earpieceRelation == null)
        {
            return;
        }

        // A hook outside the allowed list is replaced only when exactly one hook is allowed. With
        // allowed ["H1"] the hook becomes "H1"; with none or two or more, the method returns and
        // writes nothing. The vent, tubing and attachment method follow the same rule.
        if (!earpieceRelation.AvailableHooks.Contains(hook))
        {
            if (earpieceRelation.AvailableHooks.Length == 1)
            {
                hook = earpieceRelation.AvailableHooks.First();
            }
            else
            {
                return;
            }
        }

        if (!earpieceRelation.AvailableVents.Contains(vent))
        {
            if (earpieceRelation.AvailableVents.Length == 1)
            {
                vent = earpieceRelation.AvailableVents.First();
            }
            else
            {
                return;
            }
        }

        if (!earpieceRelation.AvailableTubings.Contains(tubing))
        {
            if (earpieceRelation.AvailableTubings.Length == 1)
            {
                tubing = earpieceRelation.AvailableTubings.First();
            }
            else
            {
                return;
            }
        }

        // Attachment methods are looked up by device configuration alone, without the fitting
        // level.
        var availableAttachmentMethods = hipcModel.GetAvailableAttachmentMethods(instrument.ToHearingDeviceConfiguration());
        if (!availableAttachmentMethods.Contains(attachmentMethod))
        {
            if (availableAttachmentMethods.Length == 1)
            {
                attachmentMethod = availableAttachmentMethods.First();
            }
            else
            {
                return;
            }
        }

        // Reached only when every option is valid; all five are written together, including ones
        // that did not change.
        instrument.SetAcousticOptions(new AcousticOption
        {
            AcousticType = AcousticType.Earpiece,
            Value = earpiece,
        }, new AcousticOption
        {
            AcousticType = AcousticType.Hook,
            Value = hook,
        }, new AcousticOption
        {
            AcousticType = AcousticType.Tubing,
            Value = tubing,
        }, new AcousticOption
        {
            AcousticType = AcousticType.Vent,
            Value = vent,
        }, new AcousticOption
        {
            AcousticType = AcousticType.AttachmentMethod,
            Value = attachmentMethod,
        });
    }

    private void DeleteProgramsIncompatibleWithDestinationInstruments(StrictSide side, IEnumerable<ProgramSetup> programsToDelete, SessionData sourceSessionData, SessionData destinationSessionData)
    {
        // Deletes through the program engine in the reverse of the order the service returned.
        foreach (var program in programsToDelete.Reverse())
        {
            programEngine.Delete(sourceSessionData, program.ProgramId.ToProgramSlot());
        }

        // Records the whole list against the destination side, even though the deletions were made
        // on the source copy.
        incompatibleProgramsHandler.SetRemovedIncompatiblePrograms(destinationSessionData, side, programsToDelete.ToArray());
    }
}

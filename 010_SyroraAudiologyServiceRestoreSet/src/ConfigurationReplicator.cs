using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService.ProgramService;
using Syrora.MpConfig;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.Composition;

namespace Syrora.AudiologyService.RestoreSettingsService;

[Export(typeof(IConfigurationReplicator), IsSingleton = true)]
public partial class ConfigurationReplicator : IConfigurationReplicator
{
    private readonly IPrescriptionEngine prescriptionEngine;
    private readonly IBinauralSynchronization binauralSynchronization;
    private readonly IProgramInfoHandler programInfoHandler;
    private readonly IIncompatibleProgramsHandler incompatibleProgramsHandler;
    private readonly IQueryVariabilityModel variabilityModel;
    private readonly IProgramService programService;
    private readonly ILogger? logger;

    [ImportingConstructor]
    internal ConfigurationReplicator(
        IPrescriptionEngine prescriptionEngine,
        IBinauralSynchronization binauralSynchronization,
        IProgramInfoHandler programInfoHandler,
        IIncompatibleProgramsHandler incompatibleProgramsHandler,
        IQueryVariabilityModel variabilityModel,
        IProgramService programService,
        [Instance(IsOptional = true)] ILogger<ConfigurationReplicator>? logger = null)
    {
        this.prescriptionEngine = prescriptionEngine;
        this.binauralSynchronization = binauralSynchronization;
        this.programInfoHandler = programInfoHandler;
        this.incompatibleProgramsHandler = incompatibleProgramsHandler;
        this.variabilityModel = variabilityModel;
        this.programService = programService;
        this.logger = logger;
    }

    /// <summary>
    /// Restores one side of the destination session from the source session and returns false
    /// without changing anything when a guard fails: a missing instrument or missing prod regs on
    /// either side, a destination release package older than the source, different styles, or any
    /// incompatible standard program. When the destination also has the opposite side, that side is
    /// filled as well.
    /// </summary>
    public bool CopyInstrumentConfiguration(CopyInstrumentConfigurationData sourceData, CopyInstrumentConfigurationData destinationData, StrictSide side, bool performBinauralSynchronization = true)
    {
        if (sourceData.InstrumentSelection?.Value(side) is null)
        {
            logger?.LogWarning("No instrument data in source data ({Id}), Call ignored", sourceData.Id);
            return false;
        }
        if (destinationData.InstrumentSelection?.Value(side) is null)
        {
            logger?.LogWarning("No instrument data in destination ({Id}), Call ignored", destinationData.Id);
            return false;
        }
        var sourceReleasePackageVersion = sourceData.InstrumentSelection.Value(side).InstrumentKey?.ReleasePackageVersion();
        var destinationReleasePackageVersion = destinationData.InstrumentSelection.Value(side).InstrumentKey?.ReleasePackageVersion();
        // If either release package version is null, the lifted comparison is false, so the copy
        // goes ahead and no downgrade is reported.
        if (destinationReleasePackageVersion < sourceReleasePackageVersion)
        {
            logger?.LogWarning("destinationReleasePackageVersion is older that sourceReleasePackageVersion, downgrade is not possible, Call ignored");
            return false;
        }
        var sourceHI = sourceData.HISystemConfiguration?.HIProdRegs?.Value(side);
        if (sourceHI is null)
        {
            logger?.LogWarning("No prodregs for given side ({Side}) in source session ({Id}) , Call ignored", side, sourceData.Id);
            return false;
        }
        var destinationHI = destinationData.HISystemConfiguration?.HIProdRegs?.Value(side);
        if (destinationHI is null)
        {
            logger?.LogWarning("No prodregs for given side ({Side}) in destination session ({Id}) , Call ignored", side, destinationData.Id);
            return false;
        }
        //cancel if styles are different
        if (sourceData.InstrumentSelection.Value(side).InstrumentKey.Style() != destinationData.InstrumentSelection.Value(side).InstrumentKey.Style())
        {
            logger?.LogWarning("Cannot restore settings between different styles, source style: {Source}, destination style: {Destination}, Call ignored", sourceData.InstrumentSelection.Value(side).InstrumentKey.Style(), destinationData.InstrumentSelection.Value(side).InstrumentKey.Style());
            return false;
        }

        var incompatibleProgramsData = new ProgramsData
        {
            SourceProgramSetups = sourceData.InstrumentSelection.Value(side).Programs.ProgramSetups,
            DestinationInstrument = destinationData.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration()
        };

        // Any incompatible program stops the whole copy here, so the deletion branch below is
        // never reached while this return is in place.
        var incompatiblePrograms = GetIncompatiblePrograms(incompatibleProgramsData).ToList();
        if (incompatiblePrograms.Any())
        {
            logger?.LogWarning("Cannot restore settings - incompatible programs detected between source and destination data, call ignored");
            return false;
        }

        if (incompatiblePrograms.Any())
        {
            DeleteProgramsIncompatibleWithDestinationInstruments(side, incompatiblePrograms, sourceData, destinationData.IncompatibleProgramsData);
        }

        //make full  deep copy of the session to prevent overwriting of the input data
        sourceData = sourceData.Copy();

        CopyPrograms(side, sourceData.InstrumentSelection, destinationData.InstrumentSelection);
        CopyHIData(sourceData.InstrumentSelection.Value(side), destinationData.InstrumentSelection.Value(side));

        // The destination is prescribed from factory settings after the programs and instrument
        // key have been copied, so the prescription already sees the source programs and
        // acoustics.
        var newProdRegs = prescriptionEngine.PrescribeProdRegs(destinationData.ClinicalPatient, destinationData.InstrumentSelection, destinationData.PreferenceData, AdaptationStep.RestoreToFactory);

        //prepare data:
        destinationData.HISystemConfiguration.HIProdRegs.Assign(side, sourceData.HISystemConfiguration.HIProdRegs.Value(side));

        // Update merges the source registers from the previous line into the freshly prescribed
        // ones, and it sets the fitting mode to Replicate.
        Update(side, destinationData.HISystemConfiguration.HIProdRegs, newProdRegs, destinationData.FittingControlState);

        // This must run after Update, because Update replaces the side's registers and would
        // otherwise overwrite the transferred values.
        TransferOutdatedProdRegs(sourceData, destinationData, side);
        CopyEndUserSettings(sourceData, destinationData, side);

        //when source has different number of sides, assign all settings from this side to the other one
        //example: destination is binaural, source is monaural, when we do copy R->R, also the copy is done N->L
        var oppositeSide = side.Flip();
        if (destinationData.HISystemConfiguration.HIProdRegs.HasSide(oppositeSide))
        {
            if (sourceData.HISystemConfiguration.HIProdRegs.HasSide(oppositeSide))
            {
                destinationData.HISystemConfiguration.HIProdRegs.Assign(oppositeSide, sourceData.HISystemConfiguration.HIProdRegs.Value(oppositeSide));
                // This passes the source session's FittingControlState, which is the deep copy, so
                // the Replicate mode from this call never reaches the destination.
                Update(oppositeSide, destinationData.HISystemConfiguration.HIProdRegs, newProdRegs, sourceData.FittingControlState);
                TransferOutdatedProdRegs(sourceData, destinationData, oppositeSide);
            }
            else
            {
                // The source has no registers for the opposite side, so that side keeps its plain
                // prescription with nothing merged into it.
                destinationData.HISystemConfiguration.HIProdRegs.Assign(oppositeSide, newProdRegs.HIProdRegs.Value(oppositeSide));
            }

            if (performBinauralSynchronization)
            {
                binauralSynchronization.PerformBinauralSynchronization(destinationData.HISystemConfiguration, destinationData.InstrumentSelection);
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the standard source programs whose template the destination instrument does not
    /// offer. Non-standard programs and templates containing "ShadowCalculated" are never reported.
    /// An empty result means the programs are compatible.
    /// </summary>
    public IEnumerable<ProgramSetup> GetIncompatiblePrograms(ProgramsData incompatibleProgramsData)
    {
        var wrongPrograms = new List<ProgramSetup>();
        var availableProgramTemplates = variabilityModel.GetUserProgramTemplates(incompatibleProgramsData.DestinationInstrument);
        var incompatiblePrograms = incompatibleProgramsData.SourceProgramSetups.Where(p => p.ProgramId.IsStandardProgram() && !p.ProgramTemplate.Contains("ShadowCalculated")).Where(p => !availableProgramTemplates.Contains(p.ProgramTemplate)).ToArray();
        wrongPrograms.AddRange(incompatiblePrograms);
        return wrongPrograms;
    }

    /// <summary>
    /// Source programs replace the destination ones, but destination programs that are missing from
    /// the source are added back afterwards. A null source program list leaves the destination
    /// untouched.
    /// </summary>
    private static void CopyPrograms(StrictSide side, Sideable<InstrumentSelectionData> sourceInstrumentSelection, Sideable<InstrumentSelectionData> destinationInstrumentSelection)
    {
        if (sourceInstrumentSelection.Value(side).Programs == null)
        {
            return;
        }

        //Save the missing programs that differ between destination and source:
        var originalProgramsSide = destinationInstrumentSelection.Value(side).Programs.Copy();

        //Replace full programs based on side
        destinationInstrumentSelection.Value(side).Programs = sourceInstrumentSelection.Value(side).Programs.Copy();

        //Insert missing programs:
        AddMissingPrograms(originalProgramsSide, destinationInstrumentSelection.Value(side).Programs);

        //opposite side (based on single/both sides count)
        var oppositeSide = side.Flip();
        // When the source has no opposite side, the opposite side gets a copy of the just-built
        // main side, for example a monaural source restored onto a binaural destination.
        if (destinationInstrumentSelection.HasSide(oppositeSide))
        {
            //keep original programs for opposite side
            var originalProgramsOppositeSide = destinationInstrumentSelection.Value(oppositeSide).Programs.Copy();

            //if source has opposite side, replace its programs with source programs, if not - replace with opposite side dest or main side dest itself
            destinationInstrumentSelection.Value(oppositeSide).Programs = sourceInstrumentSelection.HasSide(oppositeSide)
                ? sourceInstrumentSelection.Value(oppositeSide).Programs.Copy()
                : destinationInstrumentSelection.Value(side).Programs.Copy();

            //insert missing shared programs which weren't available on the opposite side when we are copying the BTE device onto BTE+CROS
            AddMissingPrograms(originalProgramsOppositeSide, destinationInstrumentSelection.Value(oppositeSide).Programs);
        }
    }

    /// <summary>
    /// Adds a copy of newProgram unless its ProgramId is already present, and takes the rationale
    /// of the Manual program. The method throws if there is not exactly one Manual program. If
    /// addAfter is given but not found, nothing is added.
    /// </summary>
    private static void AddProgramIfMissing(
        ProgramConfiguration programConfiguration,
        ProgramSetup? newProgram,
        ProgramId? addAfter = null)
    {
        if (programConfiguration == null || newProgram == null)
        {
            return;
        }

        var programSetups = programConfiguration.ProgramSetups;

        if (programSetups.Any(ps => ps.ProgramId == newProgram.ProgramId))
        {
            return;
        }

        var newProgramToInsert = newProgram.Copy();
        var manual = programSetups.Single(p => p.ProgramId == ProgramId.Manual);
        newProgramToInsert.RationaleName = manual.RationaleName;

        var list = programSetups.ToList();

        if (addAfter is null)
        {
            list.Add(newProgramToInsert);
        }
        else
        {
            int index = list.FindIndex(p => p.ProgramId == addAfter);
            if (index == -1)
            {
                return;
            }
            // Placing the program after the last item is the same as appending, so Add is used for
            // that case.
            if (index == list.Count - 1)
            {
                list.Add(newProgramToInsert);
            }
            else
            {
                list.Insert(index + 1, newProgramToInsert);
            }
        }

        // The setups are stored as a new array, so anyone holding the old array does not see the
        // insert.
        programConfiguration.ProgramSetups = list.ToArray();
    }

    //This method copies HI data from one session to another
    private static void CopyHIData(InstrumentSelectionData sourceHI, InstrumentSelectionData destinationHI)
    {
        //copy acoustic options
        var newAcousticFilters = sourceHI.InstrumentKey?.GetAllAcousticOptions();
        // Acoustics and their verified flag travel together. When the source key has no options,
        // the destination keeps its own acoustics and its own verified state.
        if (newAcousticFilters != null)
        {
            destinationHI.InstrumentKey.SetAcousticOptions(newAcousticFilters);
            destinationHI.AcousticsVerified = sourceHI.AcousticsVerified;
        }

        //copy fitting level
        var fittingLevel = sourceHI.InstrumentKey?.FittingLevel();
        var destinationInstrumentKey = destinationHI.InstrumentKey;
        if (!string.IsNullOrEmpty(fittingLevel) && destinationInstrumentKey is not null)
        {
            destinationInstrumentKey.SetProperty(new StringProperty("HIPC.FittingLevel", fittingLevel));
        }

        //pin code
        destinationHI.PinCode = sourceHI.PinCode;
        destinationHI.PinExpiryDate = sourceHI.PinExpiryDate;
    }

    /// <summary>
    /// Replicates copied settings for given side
    /// </summary>
    private void Update(StrictSide side, Sideable<HIProdRegs> prodRegs, SystemProdRegs newProdRegs, FittingControlState fittingControlState)
    {
        var merged = MergeProdRegs(prodRegs.Value(side), newProdRegs.HIProdRegs.Value(side));
        prodRegs.Assign(side, merged);
        fittingControlState.FittingMode = FittingMode.Replicate;
    }

    // Entire point of the function is to copy from currentProdRegs to side-dependant newProdRegs. this won't fix
    // general prodregs not copied due to missing module on opposite side: those are gone and there's nothing we can do
    private HIProdRegs MergeProdRegs(HIProdRegs? currentSideProdRegs, HIProdRegs? newSideProdRegs)
    {
        newSideProdRegs!.GeneralUnits = Combine.CombineUnits(currentSideProdRegs!.GeneralUnits, newSideProdRegs.GeneralUnits, null, logger);

        foreach (var currentProgramProdRegs in currentSideProdRegs.ProgramUnits)
        {
            var newProgramProdRegs = newSideProdRegs.ProgramUnits.FirstOrDefault(p => p.ProgramId == currentProgramProdRegs.ProgramId);
            if (newProgramProdRegs is not null)
            {
                newProgramProdRegs.ProgramUnits = Combine.CombineUnits(currentProgramProdRegs.ProgramUnits, newProgramProdRegs.ProgramUnits, currentProgramProdRegs.ProgramId.ToString(), logger);
            }
        }

        // Tinnitus state is synchronised after the merge so that it reflects the combined values.
        programInfoHandler.SynchronizeTinnitusState(newSideProdRegs);
        return newSideProdRegs;
    }

    /// <summary>
    /// Copies all settings that must not be calculated from the source data to destination session, to be used in identical styles, so all settings are compatible and copyable
    /// </summary>
    private void CopyEndUserSettings(CopyInstrumentConfigurationData sourceData, CopyInstrumentConfigurationData destinationData, StrictSide side)
    {
        //combined settings copy
        if (sourceData.EndUserSettings?.Value(side) != null)
        {
            destinationData.EndUserSettings ??= new Sideable<DictionaryProperty>();
            // The source settings are copied rather than shared, so later edits to the destination
            // cannot reach the source. When the source has nothing for this side, the destination
            // keeps its own settings.
            destinationData.EndUserSettings.Assign(side, (DictionaryProperty)sourceData.EndUserSettings.Value(side).Copy());
        }

        //advanced settings copy
        if (sourceData.NonSharedEndUserSettings?.Value(side) != null)
        {
            destinationData.NonSharedEndUserSettings ??= new Sideable<NonSharedEndUserSettings>();
            destinationData.NonSharedEndUserSettings.Assign(side, sourceData.NonSharedEndUserSettings.Value(side).Copy());
        }
    }

    private void DeleteProgramsIncompatibleWithDestinationInstruments(StrictSide side,
                                                                      IEnumerable<ProgramSetup> programsToDelete,
                                                                      CopyInstrumentConfigurationData sourceData,
                                                                      IncompatibleProgramsData incompatibleProgramsData)
    {
        //delete in reverse order so the order of program IDs will remain the same for the remainin programs
        foreach (var program in programsToDelete.Reverse())
        {
            programService.Delete(new DeleteData(), program.ProgramId.ToProgramSlot());
        }

        incompatibleProgramsHandler.SetRemovedIncompatiblePrograms(incompatibleProgramsData, side, programsToDelete.ToArray());
    }

    private void TransferOutdatedProdRegs(CopyInstrumentConfigurationData sourceData, CopyInstrumentConfigurationData destinationData, StrictSide side)
    {
        Sideable<HIProdRegs> sourceProdRegs = sourceData.HISystemConfiguration.HIProdRegs;
        Sideable<HIProdRegs> destinationProdRegs = destinationData.HISystemConfiguration.HIProdRegs;

        foreach (var prodRegsToTransfer in OutdatedProdRegsData.ProdRegs)
        {
            // Destination is NOT older, source IS older
            if (!(!destinationData.InstrumentSelection.Any(x => x.IsGenerationEarlierThan(prodRegsToTransfer.VersionRemoved)) &&
                  !sourceData.InstrumentSelection.Any(x => x.IsGenerationOrLater(prodRegsToTransfer.VersionRemoved))))
            {
                continue;
            }

            // QA09-33 Fix - Mismatch between outdated ProdReg Unit name and new ProdReg Unit name

            // A unit can sometimes get a new name so the value needs to be read from the old name but saved in the destination with the new name.
            // But the unit can just as easily have the same name so this checks that and uses the new name if found otherwise it uses the old
            string destinationUnit = prodRegsToTransfer.Mapping.ContainsKey(prodRegsToTransfer.Unit)
                ? prodRegsToTransfer.Mapping[prodRegsToTransfer.Unit]
                : prodRegsToTransfer.Unit;

            foreach (var prodRegName in prodRegsToTransfer.ProdRegNames)
            {
                // Values are always read from the old unit and name, and written under their
                // mapped names.
                string? previousValueProdReg = sourceProdRegs.GetGeneralStringProdRegs(side, prodRegsToTransfer.Unit, prodRegName)?.Value;
                if (previousValueProdReg == null)
                {
                    // If there is no value then do nothing
                    LogError("Expected to find previous ProdReg value, but there is none.", prodRegsToTransfer.Unit, prodRegName, side);
                    continue;
                }

                // If the previous key doesn't match the new key it needs to be mapped to the new key otherwise the previous key must be used.
                string? mappedPreviousValueProdReg = prodRegsToTransfer.Mapping.ContainsKey(previousValueProdReg)
                    ? prodRegsToTransfer.Mapping[previousValueProdReg]
                    : null;

                if (mappedPreviousValueProdReg == null)
                {
                    // If the value is not in the map then abort
                    LogError("Expected to find mapped value for previous ProdReg value, but there is none.", prodRegsToTransfer.Unit, prodRegName, side, previousValueProdReg);
                    continue;
                }

                // If you use a name in unit and the name must not been changed, the transferring will fail
                // Therefore check if it have been mapped and if not, just use the source
                string destinationName = prodRegsToTransfer.Mapping.ContainsKey(prodRegName) ? prodRegsToTransfer.Mapping[prodRegName] : prodRegName;

                destinationProdRegs.SetGeneralStringProdRegs(side, destinationUnit, destinationName, mappedPreviousValueProdReg);
                LogSuccess(prodRegsToTransfer.Unit, destinationUnit, prodRegName, destinationName, previousValueProdReg, mappedPreviousValueProdReg, side);
            }
        }
    }

    private void LogSuccess(string sourceUnit, string destinationUnit, string sourceName, string destinationName, string sourceValue, string destinationValue, StrictSide side)
    {
        if (logger is null)
        {
            return;
        }

        logger.LogInformation(
            "Succesfully transferred outdated ProdReg value to new ProdReg value.\n" +
            $"Source unit: {sourceUnit}, Destination unit: {destinationUnit}\n" +
            $"Source name: {sourceName}, Destination name: {destinationName}\n" +
            $"Source value: {sourceValue}, Destination value: {destinationValue}\n" +
            $"Side: {side}");
    }

    private void LogError(string message, string sourceUnit, string sourceName, StrictSide side, string? previousValueProdReg = null)
    {
        var errorMessage = message + $"\nUnit: {sourceUnit}, Name: {sourceName}, Side: {side}";
        if (previousValueProdReg != null)
        {
            errorMessage += $", Value: {previousValueProdReg}";
        }
        logger?.LogError(errorMessage);
    }
}

/*
 * Checks tinnitus-related trimmer changes, adjusts the affected settings in the fitting's prod
 * regs, and returns the locators of trimmers whose values may now have changed. ValidateTrimmers
 * first requires that some selected instrument offers tinnitus treatment, then routes by action
 * type and trimmer name. Noise-type, amplitude-modulation, tinnitus on/off and MPO changes all end
 * in re-legalizing the per-band ShapingLevel vector through the tinnitus engine, and the vector is
 * written back only when it really differs. Noise-type switches keep each type's shaping levels in
 * the temporary data, so switching back restores them. Most paths also append the results of the
 * upper VC limit validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using JetBrains.Annotations;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

/// <summary>
/// Registered as a singleton, so every call shares one instance; all per-call state travels in the
/// TrimmerValidateArguments, and only the injected services are kept in fields.
/// </summary>
[Export("TinnitusShapingLevelValidation", new[] { typeof(ITrimmersValidation) }, IsSingleton = true)]
internal class TinnitusShapingLevelValidation : ITrimmersValidation
{
    private readonly ITinnitusTemporaryDataHandler tinnitusTemporaryDataHandler;
    private readonly IPrescriptionEngine prescriptionEngine;
    private readonly ITinnitusEngine tinnitusEngine;
    private readonly IQueryVariabilityModel variabilityModel;
    // Its ValidateTrimmers results are appended on most paths that go on to check shaping levels,
    // because a new shaping level or noise type can also move the VC limit.
    private readonly TinnitusUpperVcLimitValidation vcValidation;

    [ImportingConstructor]
    public TinnitusShapingLevelValidation(
        ITinnitusTemporaryDataHandler tinnitusTemporaryDataHandler,
        ITinnitusEngine tinnitusEngine,
        IPrescriptionEngine prescriptionEngine,
        IQueryVariabilityModel variabilityModel,
        TinnitusUpperVcLimitValidation vcValidation)
    {
        this.tinnitusTemporaryDataHandler = tinnitusTemporaryDataHandler;
        this.prescriptionEngine = prescriptionEngine;
        this.tinnitusEngine = tinnitusEngine;
        this.variabilityModel = variabilityModel;
        this.vcValidation = vcValidation;
    }

    public string Name => "TinnitusShapingLevelValidation";

    [NotNull]
    public IEnumerable<TrimmerLocator> ValidateTrimmers([NotNull] TrimmerValidateArguments arguments)
    {
        // Single() throws unless the model returns exactly one TinnitusTreatment variant per
        // instrument. If no selected instrument reports "Available", nothing is checked and no
        // locators are returned.
        if (!arguments.InstrumentSelectionData.AsEnumerable().Any(e => variabilityModel.GetVariants(e.InstrumentKey.ToHearingDeviceConfiguration(), "FVM.TinnitusTreatment").Single() == "FVM.TinnitusTreatment.Available"))
        {
            return Array.Empty<TrimmerLocator>();
        }

        if (arguments.ChangeAction is TrimmerAction trimmerAction)
        {
            var locator = trimmerAction.Locator;
            // Throws ArgumentException when the locator has no program slot, so every branch below
            // can rely on a slot and its ProgramId.
            var slot = DecodeProgramSlot(locator);
            var programId = ProdRegsUtil.ProgramSlotToProgramId(slot);
            return locator.Name switch
                   {
                       "AmplitudeModulation" => ValidateSignalModulationChange(arguments, trimmerAction.Value, programId, slot),
                       "NoiseType" => ValidateShapingLevel(arguments, programId, slot, TinnitusValidationHelper.FindTinnitusSupportedSides(arguments, programId, tinnitusEngine), arguments.PreviousTrimmerValue.TrimmerValue.Value, trimmerAction.Value),
                       "TinnitusOnOff" => ValidateTinnitusOn(arguments, trimmerAction.Value, programId, slot),
                       _ => throw new ArgumentException("Unexpected trimmer", nameof(arguments))
                   };
        }

        if (arguments.ChangeAction is MatrixTrimmerAction matrixTrimmerAction)
        {
            var locator = matrixTrimmerAction.Locator;
            // MPO trimmers are per-ear matrix trimmers. A change to one of them only re-legalizes
            // the shaping levels of the side named in the locator.
            if (locator.Name is "CollapsedMPO" or "Collapsed3MPO" or "Collapsed6MPO" or "Collapsed16MPO" or "MPO" or "MPOLegalization")
            {
                if (!locator.Side.HasValue)
                {
                    throw new ArgumentException("Trimmer locator does not specify the trimmer side!", nameof(arguments));
                }

                var slot = DecodeProgramSlot(locator);
                var programId = ProdRegsUtil.ProgramSlotToProgramId(slot);
                return ValidateShapingLevel(arguments, programId, slot, locator.Side.Value, locator.Name);
            }

            throw new ArgumentException("Unexpected trimmer", nameof(arguments));
        }

        throw new ArgumentException("Unknown type of a trimmer action", nameof(arguments));
    }

    // Switching tinnitus "On" re-legalizes the shaping levels on each side. Any other value
    // instead turns the microphone input back on, where it was off. Both branches add the VC limit
    // results, and Distinct removes locators reported by more than one step.
    private IEnumerable<TrimmerLocator> ValidateTinnitusOn(TrimmerValidateArguments arguments, string newState, ProgramId programId, ProgramSlot slot)
    {
        var trimmersAffected = new List<TrimmerLocator>();
        if (newState == "On")
        {
            foreach (var side in arguments.InstrumentSelectionData.StrictSides())
            {
                trimmersAffected.AddRange(ValidateShapingLevelInternal(arguments, programId, slot, side, "TinnitusOnOff"));
            }
        }
        else
        {
            trimmersAffected.AddRange(EnableMicrophone(arguments, programId, slot));
        }

        trimmersAffected.AddRange(vcValidation.ValidateTrimmers(arguments));

        if (arguments.InstrumentSelectionData.HasBoth())
        {
            // With both ears selected, the binaural program-change trimmer is reported as well, if
            // it is among the trimmers to validate.
            var locator = arguments.TrimmersToValidate.FirstOrDefault(t => t.Name == "BinauralProgramChangeOnOff");
            if (locator != null)
            {
                trimmersAffected.Add(locator);
            }
        }

        return trimmersAffected.Distinct();
    }

    // Changes every hearing instrument's MicrophoneInput from "Off" to "Default" for this program.
    // It yields the microphone-related trimmers of the slot only if at least one side was changed.
    // Because this is an iterator, the prod regs change only when the result is enumerated. The
    // AddRange in ValidateTinnitusOn does this at once.
    private static IEnumerable<TrimmerLocator> EnableMicrophone(TrimmerValidateArguments arguments, ProgramId programId, ProgramSlot slot)
    {
        var enabled = false;
        foreach (var hiProdRegs in arguments.ProdRegs.HIProdRegs.AsEnumerable())
        {
            var prod = hiProdRegs.GetProgramProdRegsUnit(programId, "InputSource").GetStringProdRegs("MicrophoneInput");
            if (prod is { Value: "Off" })
            {
                prod.Value = "Default";
                enabled = true;
            }
        }

        if (!enabled)
        {
            yield break;
        }

        {
            // SingleOrDefault throws if two MuteMicrophone locators share this slot. The Where
            // queries below instead accept several locators, for example one per side.
            var locator = arguments.TrimmersToValidate.SingleOrDefault(t => t.Name == "MuteMicrophone" && DecodeProgramSlot(t) == slot);
            if (locator != null)
            {
                yield return locator;
            }
        }

        {
            var locator = arguments.TrimmersToValidate.SingleOrDefault(t => t.Name == "LevelSteeringOn" && DecodeProgramSlot(t) == slot);
            if (locator != null)
            {
                yield return locator;
            }
        }

        {
            var locators = arguments.TrimmersToValidate.Where(t => t.Name == "AntiFeedbackFMSwitch" && DecodeProgramSlot(t) == slot);
            foreach (var locator in locators)
            {
                yield return locator;
            }
        }

        {
            var locators = arguments.TrimmersToValidate.Where(t => t.Name == "FrequencyLoweringEnable" && DecodeProgramSlot(t) == slot);
            foreach (var locator in locators)
            {
                yield return locator;
            }
        }
    }

    private static ProgramSlot DecodeProgramSlot(TrimmerLocator locator)
    {
        var programSlot = locator.ProgramSlot ?? throw new ArgumentException("Program slot not provided!", nameof(locator));
        return programSlot;
    }

    // Only a change into or out of "Ocean" matters here. For example, a previous value of "Ocean"
    // and a new non-ocean value gives false != true, so the code goes on. Two non-ocean values
    // return no locators.
    private IEnumerable<TrimmerLocator> ValidateSignalModulationChange(TrimmerValidateArguments arguments, string actionValue, ProgramId programId, ProgramSlot slot)
    {
        var isNewNoiseTypeOcean = actionValue == "Ocean";

        var currentValue = arguments.PreviousTrimmerValue.TrimmerValue.Value;
        var isOldNoiseTypeOcean = currentValue == "Ocean";
        if (isNewNoiseTypeOcean == isOldNoiseTypeOcean)
        {
            return Array.Empty<TrimmerLocator>();
        }

        // User has toggled from ocean/broadband or vice versa
        var sides = TinnitusValidationHelper.FindTinnitusSupportedSides(arguments, programId, tinnitusEngine);
        // NoiseType prod regs are read only for sides where the tinnitus engine reports support.
        // The first one's value stands for all of them when building the trimmer names.
        var noiseTypes = TinnitusValidationHelper.FindStringProdRegs(arguments, programId, sides, "TinnitusSound", "NoiseType").ToArray();
        if (noiseTypes.Any())
        {
            var value = noiseTypes.First().Value;
            var oldNoiseTrimmerType = TinnitusNames.ConvertToNoiseTypeTrimmer(value, currentValue);
            // When ocean is selected while the prod reg says "Shaped", NoiseType on every
            // supported side is overwritten with the first non-ocean, non-shaped relief sound. The
            // new trimmer name is then built from that replacement value.
            if (isNewNoiseTypeOcean && value == "Shaped")
            {
                // Clinicians cannot preset ocean with anything but shaped audiogram.
                // We cannot, however, set the value to AmplitudeModulation.Ocean for the NoiseType ProdReg as it is, and must then set it to another value.
                value = FindAvailableNonShapedBroadbandNoiseType(arguments);
                foreach (var noiseType in noiseTypes)
                {
                    noiseType.Value = value;
                }
            }

            var newNoiseTrimmerType = TinnitusNames.ConvertToNoiseTypeTrimmer(value, actionValue);
            return ValidateShapingLevel(arguments, programId, slot, sides, oldNoiseTrimmerType, newNoiseTrimmerType);
        }

        // With no NoiseType prod regs on any supported side, shaping levels are left alone and
        // only the VC limit is checked.
        return vcValidation.ValidateTrimmers(arguments);
    }

    // Uses the left instrument's key, or the right one's when no left instrument is selected, and
    // returns the first relief-sound variant, in the model's order, that does not start with
    // "Ocean" and is not "ShapedToAudiogram".
    private string FindAvailableNonShapedBroadbandNoiseType(TrimmerValidateArguments arguments)
    {
        const string variabilityPrefix = "FVM.TinnitusReliefSounds";
        var instrKey = (arguments.InstrumentSelectionData.Left ?? arguments.InstrumentSelectionData.Right).InstrumentKey;
        var reliefSounds = variabilityModel.GetVariants(instrKey.ToHearingDeviceConfiguration(), variabilityPrefix);
        // The extra character skips the separator after the prefix. "FVM.TinnitusReliefSounds" is
        // 24 characters, so slicing at 25 turns "FVM.TinnitusReliefSounds.X" into "X".
        var prefixLength = variabilityPrefix.Length + 1;
        foreach (var reliefSound in reliefSounds)
        {
            var noiseTypeWithoutPrefix = reliefSound[prefixLength..];
            if (noiseTypeWithoutPrefix.StartsWith("Ocean", StringComparison.Ordinal) ||
                noiseTypeWithoutPrefix == "ShapedToAudiogram")
            {
                continue;
            }

            return noiseTypeWithoutPrefix;
        }

        // Reached when every variant is ocean or shaped, including when the model returns none.
        throw new InvalidOperationException("Cannot find a non-ocean and non-shaped Tinnitus relief sound for the current instruments");
    }

    // Re-legalizes one side's current shaping levels over the full band range, from index 0 to
    // Length - 1. The prod reg is compared with oldValues, the first array passed to the engine,
    // and replaced by it. In that case every Tinnitus-unit locator of this slot and side is
    // reported.
    private IEnumerable<TrimmerLocator> ValidateShapingLevelInternal(TrimmerValidateArguments arguments, ProgramId programId, ProgramSlot programSlot, StrictSide side, string locatorName)
    {
        var sides = new[] { side };
        if (!FindShapingLevelProdRegs(arguments, programId, sides).TryGetValue(side, out var shapingLevelProdRegs))
        {
            throw new ArgumentException("No Shaping Level prod regs provided for side " + side, nameof(arguments));
        }

        // Both arrays are copies, so the engine never writes into the prod reg's own array. That
        // keeps the later change check meaningful.
        var shapingLevels = shapingLevelProdRegs.Value.Copy();
        var oldValues = shapingLevels.Copy();
        var sessionData = new SessionData
                          {
                              ClientData = arguments.ClientData,
                              InstrumentSelection = arguments.InstrumentSelectionData,
                              HISystemConfiguration = arguments.ProdRegs
                          };
        tinnitusEngine.LegalizeShapingLevel(sessionData, oldValues, shapingLevels, side, programSlot, 0, oldValues.Length - 1, true);
        if (HasArrayChanged(shapingLevelProdRegs.Value, oldValues))
        {
            shapingLevelProdRegs.Value = oldValues;
            return FindAffectedTrimmerLocators(arguments, programSlot, sides);
        }

        if (locatorName == "TinnitusOnOff")
        {
            // Even when the levels did not change, switching tinnitus on reports the
            // max-wearing-time trimmers of this slot and side.
            return FindMaxWearingTimeTrimmerLocators(arguments, programSlot, sides);
        }

        return Array.Empty<TrimmerLocator>();
    }

    private IEnumerable<TrimmerLocator> ValidateShapingLevel(TrimmerValidateArguments arguments, ProgramId programId, ProgramSlot programSlot, StrictSide side, string locatorName)
    {
        // The MPO path does nothing for a side where tinnitus is switched off in this program.
        if (!TinnitusValidationHelper.IsTinnitusEnabled(arguments.ProdRegs, programId, side))
        {
            return Array.Empty<TrimmerLocator>();
        }

        return ValidateShapingLevelInternal(arguments, programId, programSlot, side, locatorName).Concat(vcValidation.ValidateTrimmers(arguments));
    }

    // For each side, the levels are stored under the old noise-type trimmer, and the new type's
    // levels are then loaded, legalized and written back. Only sides whose vector actually changed
    // are reported. With no supported sides, only the VC limit is checked.
    private IEnumerable<TrimmerLocator> ValidateShapingLevel(
        TrimmerValidateArguments arguments,
        ProgramId programId,
        ProgramSlot programSlot,
        IReadOnlyCollection<StrictSide> sides,
        string oldNoiseTypeTrimmer,
        string newNoiseTypeTrimmer)
    {
        if (sides.Count == 0)
        {
            return vcValidation.ValidateTrimmers(arguments);
        }

        var shapingLevelProds = FindShapingLevelProdRegs(arguments, programId, sides);
        var sidesAffected = new List<StrictSide>(2);
        foreach (var side in sides)
        {
            if (!shapingLevelProds.TryGetValue(side, out var shapingLevelProd))
            {
                throw new ArgumentException("No Shaping Level prod regs provided for side " + side, nameof(arguments));
            }

            // Save current values to temporary data
            if (oldNoiseTypeTrimmer != newNoiseTypeTrimmer)
            {
                tinnitusTemporaryDataHandler.Save(arguments.TemporaryData, shapingLevelProd.Value, programId, side, oldNoiseTypeTrimmer);
            }

            // Prescribe new values
            var newShapingLevels = tinnitusTemporaryDataHandler.Load(arguments.TemporaryData, programId, side, newNoiseTypeTrimmer);
            // No levels have been stored yet for this noise type. So an initial prescription is
            // run with the new type as the default relief sound, and its ShapingLevel vector for
            // this side and program is taken.
            if (newShapingLevels == null)
            {
                var preferences = new HcpPreferenceData
                                  {
                                      DefaultTinnitusNoiseType = "FVM.TinnitusReliefSounds." + newNoiseTypeTrimmer,
                                      PediatricAgeGroup = null
                                  };
                // With no ClientData, the null-conditional chain passes a null patient. The
                // Single() calls throw if the prescribed program lacks a TinnitusSound unit or a
                // ShapingLevel vector.
                newShapingLevels = prescriptionEngine.PrescribeProdRegs(
                                                                        arguments.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                                                                        arguments.InstrumentSelectionData,
                                                                        preferences,
                                                                        PrescriptionEngine.AdaptationStep.Initial,
                                                                        null
                                                                       ).HIProdRegs.Value(side)[programId].ProgramUnits.Single(p => p.Name == "TinnitusSound")
                                              .VectorDouble.Single(pr => pr.Name == "ShapingLevel").Value;
            }

            var oldValues = newShapingLevels.Copy();
            var sessionData = new SessionData
                              {
                                  ClientData = arguments.ClientData,
                                  InstrumentSelection = arguments.InstrumentSelectionData,
                                  HISystemConfiguration = arguments.ProdRegs
                              };
            // Unlike the on/off path, newShapingLevels comes first here and is both compared with
            // and stored into the prod reg.
            tinnitusEngine.LegalizeShapingLevel(sessionData, newShapingLevels, oldValues, side, programSlot, 0, newShapingLevels.Length - 1, true);
            if (HasArrayChanged(shapingLevelProd.Value, newShapingLevels))
            {
                shapingLevelProd.Value = newShapingLevels;
                sidesAffected.Add(side);
            }
        }

        return FindAffectedTrimmerLocators(arguments, programSlot, sidesAffected).Concat(vcValidation.ValidateTrimmers(arguments));
    }

    // Arrays of different length count as changed. Values count as equal within 0.000001, so 10.0
    // against 10.0000005 is no change.
    private static bool HasArrayChanged(double[] data, double[] newData)
    {
        if (data.Length != newData.Length)
        {
            return true;
        }

        for (var i = 0; i < data.Length; i++)
        {
            if (Math.Abs(data[i] - newData[i]) > 0.000001)
            {
                return true;
            }
        }

        return false;
    }

    // Returns nothing when sidesAffected is empty. Locators without a side are never included.
    private static IEnumerable<TrimmerLocator> FindAffectedTrimmerLocators(TrimmerValidateArguments arguments, ProgramSlot programSlot, ICollection<StrictSide> sidesAffected)
    {
        return arguments.TrimmersToValidate.Where(locator => locator.Unit == "Tinnitus" && locator.ProgramSlot == programSlot && locator.Side.HasValue && sidesAffected.Contains(locator.Side.Value));
    }

    private static IEnumerable<TrimmerLocator> FindMaxWearingTimeTrimmerLocators(TrimmerValidateArguments arguments, ProgramSlot programSlot, StrictSide[] sidesAffected)
    {
        return arguments.TrimmersToValidate.Where(locator =>
                                                      (locator.Name == "MaxWearingTime" || locator.Name == "MaxWearingTimeMaxVC")
                                                   && locator.ProgramSlot == programSlot
                                                   && locator.Side.HasValue
                                                   && sidesAffected.Contains(locator.Side.Value));
    }

    // Maps each requested side to its ShapingLevel vector and skips sides where the prod reg
    // lookup returns null. It throws only when at least one side was asked for and none had the
    // vector. An empty side list yields an empty map.
    private static Dictionary<StrictSide, VectorDoubleProdRegs> FindShapingLevelProdRegs(TrimmerValidateArguments arguments, ProgramId programId, IEnumerable<StrictSide> sides)
    {
        var result = new Dictionary<StrictSide, VectorDoubleProdRegs>();
        var anySide = false;
        foreach (var strictSide in sides)
        {
            anySide = true;
            var prodRegs = arguments.ProdRegs.HIProdRegs.Value(strictSide).GetProgramProdRegsUnit(programId, "TinnitusSound")
                .GetVectorDoubleProdRegs("ShapingLevel");
            if (prodRegs != null)
            {
                result.Add(strictSide, prodRegs);
            }
        }

        if (anySide && (result.Count == 0 || result.Values.Contains(null)))
        {
            throw new ArgumentException("Shaping Level prod regs not found", nameof(arguments));
        }

        return result;
    }
}

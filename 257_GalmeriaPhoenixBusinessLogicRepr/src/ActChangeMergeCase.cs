/*
 * Handles represcription after an ActChange. General product-register units are returned as copies
 * of the fitted ones, ignoring the prescribed ones. For each fitted program unit,
 * TransferProdRegsData.TransferUnit runs with a property list looked up by unit name. With the
 * tinnitus option set, tinnitus units use their own list, and a changed noise type writes a
 * freshly computed ShapingLevel vector. PostProcessProgram then puts back the old Rule value of
 * two metatrimmer registers in the new trimmer parameters. It unlinks programs and re-applies each
 * trimmer's current value through the trimmer engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;

internal class ActChangeMergeCase : DefaultMergeCase
{
    /// <summary>
    /// Maps a program unit name to the property names passed to TransferUnit as the ones to
    /// represcribe. A name not listed gets an empty array. The two trimmer entries are the same
    /// units whose Rule value PostProcessProgram compares later.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string[]> PropertiesToReprescribe = new Dictionary<string, string[]>
    {
        ["NoiseSuppression"] = new[] { "BeamformerAdaptationPerformance", "BeamFormerAndNoiseReductionTransition", "DynamicTargetLossCompensation", "NoiseReductionAttenuationInComplex", "NoiseReductionAttenuationInSimple", "NoiseReductionControl", "OmniDirectionalityPatterns", "TransientNoiseReductionControl" },

        ["DECS"] = new[] { "GainRelax" },

        // Metatrimmer
        ["SoftGainTrimmer"] = new[] { "Rule" },
        ["BrightnessTrimmer"] = new[] { "Rule" },
    };

    /// <summary>
    /// Replaces the regular lookup for these two unit names, but only while
    /// options.ReprescribeTinnitus is set. Without the option they are absent from
    /// PropertiesToReprescribe and get an empty list.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string[]> PropertiesToReprescribeForTinnitus = new Dictionary<string, string[]>
    {
        ["TinnitusSound"] = new[] { "ShapingLevel" },
        ["TinnitusVolume"] = new[] { "VolumeControlMinLimitLocal", "VolumeControlMaxLimitLocal", "VolumeControlMinLimitGlobal", "VolumeControlMaxLimitGlobal" }
    };

    /// <inheritdoc />
    internal override RetainGeneral[] ExcludeGeneral { get; } = Array.Empty<RetainGeneral>();

    /// <inheritdoc />
    internal override RetainProgram[] ExcludeProgram { get; } = Array.Empty<RetainProgram>();

    /// <inheritdoc />
    public ActChangeMergeCase(ReprescriptionCause represcriptionCause, MergeCaseUtilities utilities, ReprescriptionOptions options)
        : base(represcriptionCause, utilities, options)
    {
    }

    /// <inheritdoc />
    protected override (IEnumerable<ProdRegsUnit> ProdRegsUnit, IEnumerable<TransferLog> Logs) TransferGeneralProdRegs(
        ReprescriptionCause represcriptionCause,
        IReadOnlyList<ProdRegsUnit> fittedGeneralUnits,
        IReadOnlyList<ProdRegsUnit> prescribedGeneralUnits,
        ISessionDataWrapper sessionData,
        StrictSide side)
    {
        // Select is lazy, so each Copy() runs only when the caller enumerates the result. The
        // prescribed units play no part, and no log entries are produced.
        var generalUnits = fittedGeneralUnits.Select(fu => fu.Copy());
        var list = Array.Empty<TransferLog>();
        return (generalUnits, list);
    }

    /// <inheritdoc />
    protected override (IEnumerable<ProdRegsUnit> ProdRegsUnit, IEnumerable<TransferLog> Logs) TransferProgramProdRegs(
        HIProdRegs fittedProdRegs,
        HIProdRegs prescribedProdRegs,
        ISessionDataWrapper sessionData,
        ISideProgramInfo programInfo,
        StrictSide side,
        ProgramId programId)
    {
        var logs = new List<TransferLog>();

        // Indexing by programId expects both register sets to hold this program.
        // prescribedProdRegUnits is passed by ref below, so TransferUnit may replace the list that
        // is returned at the end.
        var fittedProdRegUnits = fittedProdRegs[programId].ProgramUnits;
        var prescribedProdRegUnits = prescribedProdRegs[programId].ProgramUnits;

        foreach (var fittedProdRegUnit in fittedProdRegUnits)
        {
            // Example: a unit named "DECS" yields ["GainRelax"], and "TinnitusVolume" without the
            // tinnitus option yields an empty array.
            var propertiesToReprescribe = PropertiesToReprescribe.ContainsKey(fittedProdRegUnit.Name) ? PropertiesToReprescribe[fittedProdRegUnit.Name] : Array.Empty<string>();

            if (options.ReprescribeTinnitus)
            {
                if (fittedProdRegUnit.Name == "TinnitusSound")
                {
                    // Only a TinnitusSound unit that carries a NoiseType string value takes the
                    // shaping-level path.
                    var isNoiseTypeProperty = fittedProdRegUnit.StringValue.Any(value => value.Name == "NoiseType");

                    if (isNoiseTypeProperty)
                    {
                        // Read before the transfer below can alter the prescribed list. The result
                        // is negated, so any case AreStringsEqualAndNotNull rejects counts as a
                        // change.
                        var isNoiseTypeChanged = !TransferProdRegsData.AreStringsEqualAndNotNull(fittedProdRegUnits, prescribedProdRegUnits, "TinnitusSound", "NoiseType");
                        // TinnitusSound is transferred here with ShapingLevel, and again at the
                        // end of this loop body with the same list taken from
                        // PropertiesToReprescribeForTinnitus.
                        TransferProdRegsData.TransferUnit(fittedProdRegUnits, ref prescribedProdRegUnits, null, "TinnitusSound", new[] { "ShapingLevel" });

                        if (isNoiseTypeChanged)
                        {
                            var noiseType = TransferProdRegsData.GetProdRegsValue<string>(fittedProdRegUnits, "TinnitusSound", "NoiseType");
                            // The vector is computed for the fitted noise type on this side and
                            // program, and it overwrites ShapingLevel in the prescribed list.
                            var shapingLevel = sessionData.GetTinnitusPrescriptionVector(side, programId, noiseType);
                            TransferProdRegsData.SetProdRegsValue<double[]>(prescribedProdRegUnits, "TinnitusSound", "ShapingLevel", shapingLevel);
                        }
                    }
                }

                if (PropertiesToReprescribeForTinnitus.ContainsKey(fittedProdRegUnit.Name))
                {
                    propertiesToReprescribe = PropertiesToReprescribeForTinnitus[fittedProdRegUnit.Name];
                }
            }

            // Every fitted unit passes through TransferUnit, including units whose property list
            // is empty.
            var logEntries = TransferProdRegsData.TransferUnit(fittedProdRegUnits, ref prescribedProdRegUnits, null, fittedProdRegUnit.Name, propertiesToReprescribe);

            // Null or empty log results are skipped.
            if (logEntries != null && logEntries.Any())
            {
                logs.AddRange(logEntries);
            }
        }

        return (prescribedProdRegUnits, logs);
    }

    /// <summary>
    /// General units were already copied unchanged, so nothing is post-processed here.
    /// </summary>
    protected override bool PostProcessGeneral(HIProdRegs fittedProdRegs, HIProdRegs prescribedProdRegs, ISessionDataWrapper sessionData, ISideProgramInfo programInfo, StrictSide side)
    {
        return true;
    }

    protected override bool PostProcessProgram(ISessionDataWrapper sessionData, ISideProgramInfo programInfo, StrictSide side, ProgramId programId)
    {
        // &= evaluates both calls even if the first fails, so the brightness trimmer is still
        // handled, and the result is true only when both succeed.
        var success = true;

        success &= this.ApplyMetatrimmerChange("SoundPerception", "SoftSoundPerception", "SoftGainTrimmer", "Rule", side, programId, sessionData.NewTrimmerParameter, sessionData.OldTrimmerParameter);
        success &= this.ApplyMetatrimmerChange("SoundPerception", "BrightnessPerception", "BrightnessTrimmer", "Rule", side, programId, sessionData.NewTrimmerParameter, sessionData.OldTrimmerParameter);

        return success;
    }

    private bool ApplyMetatrimmerChange(
        string trimmerUnit,
        string trimmerName,
        string prodRegUnit,
        string prodRegName,
        StrictSide side,
        ProgramId programId,
        TrimmerParameter newTrimmerParameter,
        TrimmerParameter oldTrimmerParameter)
    {
        // Metatrimmers are located by standard program slot, so a program without one is logged
        // and reported as a failure.
        var standardProgramSlot = programId.ToStandardProgramSlot();

        if (standardProgramSlot == ProgramSlot.None)
        {
            LogWarn($"{programId} is not a standard program slot");
            return false;
        }

        var trimmeLocator = new TrimmerLocator(SystemPart.Ha, side, standardProgramSlot, trimmerUnit, trimmerName);
        var trimmer = this.GetTrimmer(newTrimmerParameter, trimmeLocator);
        if (trimmer == null)
        {
            LogWarn($"Trimmer {trimmeLocator} not found");
            return false;
        }

        // The trimmer value is read here, before the Rule register is reverted, and re-applied
        // afterwards.
        var trimmerValue = trimmer.Value;
        // Walks side, then program, then unit, then string value. A missing level gives null
        // through ?., but SingleOrDefault throws if a level holds more than one match.
        var newProdReg = newTrimmerParameter.HISystemConfiguration.HIProdRegs[side].ProgramUnits.SingleOrDefault(p => p.ProgramId == programId)?.ProgramUnits?.SingleOrDefault(u => u.Name == prodRegUnit)?.StringValue?.SingleOrDefault(pr => pr.Name == prodRegName);
        var oldProdReg = oldTrimmerParameter.HISystemConfiguration.HIProdRegs[side].ProgramUnits.SingleOrDefault(p => p.ProgramId == programId)?.ProgramUnits?.SingleOrDefault(u => u.Name == prodRegUnit)?.StringValue?.SingleOrDefault(pr => pr.Name == prodRegName);

        if (newProdReg == null || oldProdReg == null)
        {
            LogWarn($"Can't find ProdReg {prodRegUnit}/{prodRegName}");
            return false;
        }

        // Equal values leave nothing to restore, so success is reported without running the
        // trimmer engine.
        if (newProdReg.Value == oldProdReg.Value)
        {
            return true;
        }

        // Example: new Rule "B" and old Rule "A" set the new register back to "A", unlink the
        // programs and execute the trimmer value read earlier again.
        newProdReg.Value = oldProdReg.Value;
        newTrimmerParameter.AreProgramsLinked = false;
        return ApplyTrimmer(newTrimmerParameter, trimmeLocator, trimmerValue);
    }

    /// <summary>
    /// Runs one trimmer action. Success means the engine reported at least one modified trimmer.
    /// </summary>
    private bool ApplyTrimmer(TrimmerParameter parameter, TrimmerLocator locator, string value)
    {
        var action = new TrimmerAction { Locator = locator, Value = value };
        return trimmerEngine.Execute(parameter, new[] { action }).ModifiedTrimmers.Any();
    }
}

/*
 * Recomputes the ProgramInfo "InfoBoosterOnP1".."InfoBoosterOnP4" string registers from the
 * noise-suppression registers and a program-template variant. Calculate walks each side, then each
 * of the four programs, and writes "On" or "Off" straight into the shared accessibleProdRegs list.
 * The list is changed in place, so callers see the new values without any return value. A side
 * with no selection data, or without the first InfoBooster register in its ProgramInfo unit, is
 * left untouched.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// A new instance is exported per import, so each consumer gets its own calculator; it holds only
/// the injected variability model and no per-call state.
/// </summary>
[Export(typeof(InfoBoosterCalculator), IsSingleton = false)]
public class InfoBoosterCalculator
{
    private readonly IQueryVariabilityModel queryVariabilityModel;

    [ImportingConstructor]
    public InfoBoosterCalculator(IQueryVariabilityModel queryVariabilityModel)
    {
        this.queryVariabilityModel = queryVariabilityModel;
    }

    /// <summary>
    /// Left is processed before Right, but the sides write disjoint registers, so the order has no
    /// effect on the result.
    /// </summary>
    public void Calculate(List<ProdRegsValue> accessibleProdRegs, Sideable<InstrumentSelectionData> instrumentSelectionData)
    {
        CalculateForSide(accessibleProdRegs, instrumentSelectionData.Left, StrictSide.Left);
        CalculateForSide(accessibleProdRegs, instrumentSelectionData.Right, StrictSide.Right);
    }

    private void CalculateForSide(List<ProdRegsValue> accessibleProdRegs, InstrumentSelectionData instrumentSelectionData, StrictSide side)
    {
        // A missing side (null selection data) and a device without InfoBooster registers on that
        // side are skipped without error.
        if (instrumentSelectionData == null || !HasInfoBoosterProdRegs(accessibleProdRegs, side))
        {
            return;
        }

        CalculateForSideAndProgram(accessibleProdRegs, instrumentSelectionData, side, ProgramId.Program1);
        CalculateForSideAndProgram(accessibleProdRegs, instrumentSelectionData, side, ProgramId.Program2);
        CalculateForSideAndProgram(accessibleProdRegs, instrumentSelectionData, side, ProgramId.Program3);
        CalculateForSideAndProgram(accessibleProdRegs, instrumentSelectionData, side, ProgramId.Program4);
    }

    private void CalculateForSideAndProgram(List<ProdRegsValue> accessibleProdRegs, InstrumentSelectionData instrumentSelectionData, StrictSide side, ProgramId programId)
    {
        // A program missing from the instrument's setups yields null, which
        // CalculateInfoBoosterValue turns into "Off", so the register is still written for that
        // program.
        var selectedProgramSetup = instrumentSelectionData.Programs.ProgramSetups.FirstOrDefault(x => x.ProgramId == programId);
        var infoBoosterValue = CalculateInfoBoosterValue(accessibleProdRegs, instrumentSelectionData.InstrumentKey, side, selectedProgramSetup);
        SaveInfoBooster(accessibleProdRegs, side, programId, infoBoosterValue);
    }

    /// <summary>
    /// Maps each program to the register name it writes; SaveInfoBooster indexes it directly, so a
    /// ProgramId outside these four would throw KeyNotFoundException.
    /// </summary>
    private static readonly IReadOnlyDictionary<ProgramId, string> InfoBoosterProdRegNames =
        new Dictionary<ProgramId, string>()
        {
            { ProgramId.Program1, "InfoBoosterOnP1" },
            { ProgramId.Program2, "InfoBoosterOnP2" },
            { ProgramId.Program3, "InfoBoosterOnP3" },
            { ProgramId.Program4, "InfoBoosterOnP4" }
        };

    private const string NoiseSuppressionProdRegUnitName = "NoiseSuppression";
    private const string ProgramInfoUnitName = "ProgramInfo";
    private const string NoiseReductionControlProdRegName = "NoiseReductionControl";
    private const string NoiseReductionControlProdRegOnValue = "On";
    private const string BeamFormerPatternProdRegName = "BeamFormerPattern";
    private const string BeamFormerPatternProdRegAdaptiveDirValue = "AdaptiveDir";
    private const string BeamFormerPatternProdRegAdaptiveDirMediumPerformanceValue = "AdaptiveDirMediumPerformance";
    private const string BeamFormerPatternProdRegAdaptiveDirLowPerformanceValue = "AdaptiveDirLowPerformance";
    private const string BeamFormerAndNoiseReductionTransitionProdRegName = "BeamFormerAndNoiseReductionTransition";
    private const string BeamFormerAndNoiseReductionTransitionMostHelpValue = "MostHelp";
    private const string NoiseSuppressionBoosterPtmVariationName = "PTM.NoiseSuppressionBooster";
    private const string NoiseSuppressionBoosterPtmVariantOn = "PTM.NoiseSuppressionBooster.On";
    private const string InfoBoosterOnValue = "On";
    private const string InfoBoosterOffValue = "Off";

    private bool HasInfoBoosterProdRegs(List<ProdRegsValue> accessibleProdRegs, StrictSide side)
    {
        var infoBoosterProdRegs = ProdRegsUtil.GetProdRegs<StringProdRegs>(accessibleProdRegs, null, unit: ProgramInfoUnitName, side);

        // Presence of the one register name taken from the map stands in for the whole set; the
        // other three are assumed to exist when this one does.
        return infoBoosterProdRegs.Any(x => x.Name == InfoBoosterProdRegNames.Values.First());
    }

    private string CalculateInfoBoosterValue(List<ProdRegsValue> accessibleProdRegs, HipcConfiguration hipcConfiguration, StrictSide side, ProgramSetup programSetup)
    {
        // A program with no setup reports "Off" without querying the variability model.
        if (programSetup == null)
        {
            return InfoBoosterOffValue;
        }

        // Single() throws unless the model returns exactly one variant for the noise-suppression
        // booster variation.
        var ptmVariant = queryVariabilityModel.GetVariants(hipcConfiguration.ToHearingDeviceConfiguration(), programSetup.ProgramTemplate,
            NoiseSuppressionBoosterPtmVariationName).Single();
        var noiseReductionControlValue = GetNoiseSuppressionUnitStringValue(accessibleProdRegs, side, programSetup.ProgramId, NoiseReductionControlProdRegName);
        var beamFormerPattern = GetNoiseSuppressionUnitStringValue(accessibleProdRegs, side, programSetup.ProgramId, BeamFormerPatternProdRegName);
        var beamFormerAndNoiseReductionTransition = GetNoiseSuppressionUnitStringValue(accessibleProdRegs, side, programSetup.ProgramId,
            BeamFormerAndNoiseReductionTransitionProdRegName);
        // All four conditions must hold. For example, a variant of
        // "PTM.NoiseSuppressionBooster.On", NoiseReductionControl "On" and pattern
        // "AdaptiveDirLowPerformance" gives "On", but with the transition set to "MostHelp" the
        // result is "Off". Any other pattern value also gives "Off".
        if (ptmVariant == NoiseSuppressionBoosterPtmVariantOn && noiseReductionControlValue == NoiseReductionControlProdRegOnValue
                                                              && beamFormerAndNoiseReductionTransition != BeamFormerAndNoiseReductionTransitionMostHelpValue
                                                              && (beamFormerPattern == BeamFormerPatternProdRegAdaptiveDirValue ||
                                                                  beamFormerPattern == BeamFormerPatternProdRegAdaptiveDirMediumPerformanceValue ||
                                                                  beamFormerPattern == BeamFormerPatternProdRegAdaptiveDirLowPerformanceValue))
        {
            return InfoBoosterOnValue;
        }

        return InfoBoosterOffValue;
    }

    /// <summary>
    /// Reads a per-program string register from the NoiseSuppression unit of the given side.
    /// </summary>
    private string GetNoiseSuppressionUnitStringValue(List<ProdRegsValue> accessibleProdRegs, StrictSide side, ProgramId programId, string prodRegName) {
        return ProdRegsUtil.GetProdReg<StringProdRegs>(accessibleProdRegs, prodRegName,
            NoiseSuppressionProdRegUnitName, side, programId).Value;
    }

    private void SaveInfoBooster(List<ProdRegsValue> accessibleProdRegs, StrictSide side, ProgramId programId, string value)
    {
        // The register is found by name, ProgramInfo unit, side and program, and its Value is
        // overwritten on the shared list.
        var prodRegsValueName = InfoBoosterProdRegNames[programId];

        ProdRegsUtil.GetProdReg<StringProdRegs>(accessibleProdRegs, prodRegsValueName, ProgramInfoUnitName, side, programId).Value = value;
    }
}

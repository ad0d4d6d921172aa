/*
 * Resets the tinnitus settings of each selected hearing instrument side by copying values from a
 * freshly computed prescription into the session's current HIProdRegs. The public
 * ResetTinnitusSettings goes through each side, gets the prescribed registers, then copies named
 * string values, whole general units and per-program units for P1 to P4 into the current
 * configuration in place. Every copy is matched by unit or value name, and anything missing on
 * either side is skipped silently. The only state is the prescription engine, set in the
 * constructor of this singleton.
 */
using System;
using System.Linq;
using Syrora.AudiologyService;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

[Export(typeof(ITinnitusSettingsHelper), IsSingleton = true)]
internal class TinnitusSettingsHelper : ITinnitusSettingsHelper
{
    private readonly IPrescriptionEngine prescriptionEngine;

    [ImportingConstructor]
    public TinnitusSettingsHelper(IPrescriptionEngine prescriptionEngine)
    {
        this.prescriptionEngine = prescriptionEngine;
    }

    /// <summary>
    /// Only sides returned by StrictSides() are reset, and sessionData.HISystemConfiguration is
    /// changed in place.
    /// </summary>
    public void ResetTinnitusSettings(SessionData sessionData)
    {
        foreach (var side in sessionData.InstrumentSelection.StrictSides())
        {
            ResetTinnitusSettings(sessionData, side);
        }
    }

    private void ResetTinnitusSettings(SessionData sessionData, StrictSide side)
    {
        // GetPrescribedProdRegs computes both sides on every call, with three engine calls each
        // time, so resetting two sides runs the engine six times.
        var prescriptionHiProdRegs = GetPrescribedProdRegs(sessionData).Value(side);
        var currentHiProdRegs = sessionData.HISystemConfiguration.HIProdRegs.Value(side);

        var prescriptionGeneralProdRegsUnits = prescriptionHiProdRegs.GeneralUnits;
        var currentGeneralProdRegsUnits = currentHiProdRegs.GeneralUnits;

        // Only the named string value inside the unit is overwritten, and the unit's other values
        // are kept, unlike CopyUnit, which replaces the whole unit.
        CopyStringProdRegsValue(prescriptionGeneralProdRegsUnits, currentGeneralProdRegsUnits, "BinauralCoordination", "BinauralTinnitusVolumeControl");

        CopyStringProdRegsValue(prescriptionGeneralProdRegsUnits, currentGeneralProdRegsUnits, "Indicator", "TinnitusVolumeControlClick");
        CopyStringProdRegsValue(prescriptionGeneralProdRegsUnits, currentGeneralProdRegsUnits, "Indicator", "TinnitusVolumeControlLimit");
        CopyStringProdRegsValue(prescriptionGeneralProdRegsUnits, currentGeneralProdRegsUnits, "Indicator", "TinnitusPreferredVolumeControl");

        // The scope is read from the prescribed registers, not the current ones, and decides
        // whether the local tinnitus volume control enable is copied here at general level or per
        // program below.
        if (GetTinnitusVcEnableScope(prescriptionHiProdRegs) == "General")
        {
            CopyStringProdRegsValue(prescriptionGeneralProdRegsUnits, currentGeneralProdRegsUnits, "LocalControl", "LocalTinnitusVolumeControlEnable");
        }

        CopyUnit(prescriptionGeneralProdRegsUnits, currentGeneralProdRegsUnits, "TinnitusVolumeHCP");

        var tinnitusPrograms = new[] { ProgramId.P1, ProgramId.P2, ProgramId.P3, ProgramId.P4 };
        // Only P1 to P4 setups present in this side's selection are handled; any other program
        // keeps its current units.
        var programIds = sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups.Where(ps => tinnitusPrograms.Contains(ps.ProgramId)).Select(ps => ps.ProgramId);
        foreach (var programId in programIds)
        {
            // A program missing from either the prescribed or the current registers is skipped,
            // not created.
            var prescriptionProgramUnits = prescriptionHiProdRegs.ProgramUnits.FirstOrDefault(p => p.ProgramId == programId)?.ProgramUnits;
            if (prescriptionProgramUnits == null)
            {
                continue;
            }

            var currentProgramUnits = currentHiProdRegs.ProgramUnits.FirstOrDefault(p => p.ProgramId == programId)?.ProgramUnits;
            if (currentProgramUnits == null)
            {
                continue;
            }

            CopyUnit(prescriptionProgramUnits, currentProgramUnits, "TinnitusSound");
            CopyUnit(prescriptionProgramUnits, currentProgramUnits, "TinnitusVolume");
            CopyUnit(prescriptionProgramUnits, currentProgramUnits, "InputSource");
            if (GetTinnitusVcEnableScope(prescriptionHiProdRegs) == "Program")
            {
                CopyUnit(prescriptionProgramUnits, currentProgramUnits, "TinnitusLocalVolumeControl");
            }
        }
    }

    /// <summary>
    /// Single throws unless exactly one general unit is named LocalControl, and SingleOrDefault
    /// throws if that unit has two values with the enable name. The result is "General" when the
    /// value exists and "Program" otherwise.
    /// </summary>
    private static string GetTinnitusVcEnableScope(HIProdRegs hiProdRegs)
    {
        var tinnitusVcEnableScope = hiProdRegs.GeneralUnits.Single(prodRegsUnit => prodRegsUnit.Name == "LocalControl").StringValue.SingleOrDefault(stringProdRegs => stringProdRegs.Name == "LocalTinnitusVolumeControlEnable") != null
            ? "General"
            : "Program";
        return tinnitusVcEnableScope;
    }

    /// <summary>
    /// Works in two stages: each side is first prescribed with a selection in which only that side
    /// is assigned. A second, combined prescription then supplies BinauralCoordination and
    /// LocalControl, which are written over the first-stage values.
    /// </summary>
    private Sideable<HIProdRegs> GetPrescribedProdRegs(SessionData sessionData)
    {
        var hiProdRegs = new Sideable<HIProdRegs>();
        foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
        {
            var instrumentSelection = new Sideable<InstrumentSelectionData>();
            instrumentSelection.Assign(side, sessionData.InstrumentSelection.Value(side));
            // When ClientData is null the whole patient expression is null, and that null is
            // passed to the engine.
            var prescribedHiProdRegs = prescriptionEngine.PrescribeProdRegs(sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(), instrumentSelection, sessionData.HcpPreferences).HIProdRegs.Value(side);
            
            hiProdRegs.Assign(side, prescribedHiProdRegs);
        }

        // The second prescription uses the left instrument's P1 setup as the program list for both
        // sides, so its BinauralCoordination and LocalControl units reflect a P1-only (plus P2)
        // layout rather than the session's actual programs.
        var prescriptionProgramSetups = sessionData.InstrumentSelection.Left.Programs.ProgramSetups.Where(ps => ps.ProgramId == ProgramId.P1).ToList();
        // P2 is added when either side has it, so both sides get the same program
        // list and the binaural units are prescribed consistently; First() needs a P1 setup on the
        // left instrument.
        if (sessionData.InstrumentSelection.AsEnumerable().Any(i => i.Programs.ProgramSetups.Any(ps => ps.ProgramId == ProgramId.P2)))
        {
            // The P2 entry is the P1 setup with only its ProgramId changed.
            var program1Setup = prescriptionProgramSetups.First().Copy();
            program1Setup.ProgramId = ProgramId.P2;
            prescriptionProgramSetups.Add(program1Setup);
        }

        var instrumentSelectionSideable = new Sideable<InstrumentSelectionData>();
        foreach (var strictSide in new[] { StrictSide.Left, StrictSide.Right })
        {
            // ProgramSetups is replaced on the copied selection. Each side gets its own array from
            // ToArray, but both arrays hold the same setup objects.
            var individualInstrumentSelection = sessionData.InstrumentSelection.Value(strictSide).Copy();
            individualInstrumentSelection.Programs.ProgramSetups = prescriptionProgramSetups.ToArray();
            instrumentSelectionSideable.Assign(strictSide, individualInstrumentSelection);
        }

        var prescriptionResult = prescriptionEngine.PrescribeProdRegs(sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(), instrumentSelectionSideable, sessionData.HcpPreferences);

        foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
        {
            // forceCopy skips the equality check, so these two units always take the combined
            // prescription's version whenever both arrays contain them.
            CopyUnit(prescriptionResult.HIProdRegs.Value(side).GeneralUnits, hiProdRegs.Value(side).GeneralUnits, "BinauralCoordination", true);
            CopyUnit(prescriptionResult.HIProdRegs.Value(side).GeneralUnits, hiProdRegs.Value(side).GeneralUnits, "LocalControl", true);
        }

        return hiProdRegs;
    }

    /// <summary>
    /// Returns without a change if the unit or the value is missing in either array. With duplicate
    /// names, FirstOrDefault uses the first match.
    /// </summary>
    private static void CopyStringProdRegsValue(ProdRegsUnit[] source, ProdRegsUnit[] destination, string unitName, string valueName)
    {
        var unitProdRegs = source.FirstOrDefault(p => p.Name == unitName);
        if (unitProdRegs == null)
        {
            return;
        }

        var targetUnitProdReg = destination.FirstOrDefault(p => p.Name == unitName);
        if (targetUnitProdReg == null)
        {
            return;
        }

        var stringValueProdRegs = unitProdRegs.StringValue.FirstOrDefault(v => v.Name == valueName);
        if (stringValueProdRegs == null)
        {
            return;
        }

        var stringValueTargetProdRegs = targetUnitProdReg.StringValue.FirstOrDefault(v => v.Name == valueName);
        if (stringValueTargetProdRegs == null)
        {
            return;
        }

        // Equal values need no write, so the target entry is only assigned when it differs; for
        // example, "On" over "On" is skipped.
        if (stringValueTargetProdRegs.Value == stringValueProdRegs.Value)
        {
            return;
        }

        stringValueTargetProdRegs.Value = stringValueProdRegs.Value;
    }

    /// <summary>
    /// Replaces the destination element that has the same name, at its own index, so the caller's
    /// array is changed in place. Null arrays or a missing name on either side leave it untouched.
    /// </summary>
    private static void CopyUnit(ProdRegsUnit[] source, ProdRegsUnit[] destination, string unitName, bool forceCopy = false)
    {
        if (source == null || destination == null)
        {
            return;
        }

        var sourceIndex = Array.FindIndex(source, unit => unit.Name == unitName);
        if (sourceIndex == -1)
        {
            return;
        }

        var destinationIndex = Array.FindIndex(destination, unit => unit.Name == unitName);
        if (destinationIndex == -1)
        {
            return;
        }

        if (forceCopy == false)
        {
            var currentUnit = source[sourceIndex].Copy();
            var preferenceUnit = destination[destinationIndex].Copy();

            // Without forceCopy, copies of both units are compared with Equals, and the
            // replacement is skipped when they match.
            if (currentUnit.Equals(preferenceUnit))
            {
                return;
            }
        }

        // The destination slot receives Copy() of the source unit, not the source element itself.
        destination[destinationIndex] = source[sourceIndex].Copy();
    }
}

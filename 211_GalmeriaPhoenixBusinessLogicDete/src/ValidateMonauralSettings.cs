/*
 * Brings a single-instrument session into a consistent monaural state. LegalizeDataInSession runs
 * a fixed series of checks on the session's only side. It covers binaural coordination entries,
 * local controls, shadow programs, the autophone shadow, info mic paths, program templates and
 * real-ear angles. The change flags are combined with non-short-circuit |=, so every later check
 * still runs after an earlier one has changed data.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.Composition;

[Export(typeof(IValidateMonauralSettings), IsSingleton = true)]
internal class ValidateMonauralSettings : IValidateMonauralSettings, ILoggable
{
    private readonly IProgramEngine programEngine;
    private readonly IQueryVariabilityModel queryVariabilityModel;
    private readonly IPrescriptionEngine prescriptionEngine;

    private const string ShadowCalculatedTemplate = "PTM.Template.ShadowCalculated";

    /// <inheritdoc />
    public ILogging? Logging { get; private set; }

    [ImportingConstructor]
    public ValidateMonauralSettings(IProgramEngine programEngine, IQueryVariabilityModel queryVariabilityModel, IPrescriptionEngine prescriptionEngine, [Instance(IsOptional = true)] ILogging<ValidateMonauralSettings?>? logging = null)
    {
        this.Logging = logging;
        this.programEngine = programEngine;
        this.queryVariabilityModel = queryVariabilityModel;
        this.prescriptionEngine = prescriptionEngine;
    }

    /// <inheritdoc />
    public bool LegalizeDataInSession(SessionData sessionData)
    {
        var isUpdated = false;

        // Single() throws unless HIProdRegs holds exactly one side, so this method serves monaural
        // sessions only.
        var hiProdRegs = sessionData.HISystemConfiguration.HIProdRegs.AsEnumerable().Single();
        var binauralCoordination = hiProdRegs.GeneralUnits.SingleOrDefault(e => e.Name == "BinauralCoordination");
        // Without a BinauralCoordination unit the method returns false before any other check,
        // including the program and real-ear checks.
        if (binauralCoordination is null)
        {
            return false;
        }

        HandleBinauralBroadband(sessionData, binauralCoordination);

        // These binaural controls are set to Disable. Only entries that exist and hold another
        // value count as changed.
        var uiUnavailable = new[] { "BinauralVolumeControl", "BinauralProgramSelection", "BinauralMuteControl", "BinauralTinnitusVolumeControl" };
        foreach (var unitEntryName in uiUnavailable)
        {
            isUpdated |= UpdateStringProdReg(binauralCoordination, unitEntryName, "Disable");
        }

        var instrumentSelectionData = sessionData.InstrumentSelection.AsEnumerable().Single();

        var localControl = hiProdRegs.GeneralUnits.SingleOrDefault(e => e.Name == "LocalControl");
        if (localControl is not null)
        {
            isUpdated |= ValidateLocalVC(instrumentSelectionData, localControl, this.queryVariabilityModel);
            isUpdated |= ValidateControlDirection(instrumentSelectionData, localControl);
        }

        isUpdated |= RemoveShadowPrograms(sessionData);
        isUpdated |= AutophoneShadow.AddAutophoneShadow(sessionData, this.prescriptionEngine);

        // The first strict side is treated as the fitted side by the remaining validators.
        var side = sessionData.InstrumentSelection.StrictSides().AsEnumerable().First();
        isUpdated |= InfoMicPathValidator.ValidateInfoMicPathSettings(sessionData, side);
        isUpdated |= InfoProgramTemplateValidator.ValidateProgramTemplateSettings(sessionData, side);
        isUpdated |= ValidateRealEarData(side, sessionData.ClientData.ClinicalPatient.RealEarData);

        return isUpdated;
    }

    internal static bool HandleBinauralBroadband(SessionData sessionData, ProdRegsUnit binauralCoordination)
    {
        // BinauralMasterControl becomes Enable only when the fitted side is configured as a CROS
        // receiver, otherwise Disable.
        var value = CrosHelper.IsCrosReceiver(sessionData, sessionData.InstrumentSelection.StrictSides().AsEnumerable().First()) ? "Enable" : "Disable";
        return UpdateStringProdReg(binauralCoordination, "BinauralMasterControl", value);
    }

    internal bool RemoveShadowPrograms(SessionData sessionData)
    {
        // Collects the IDs of programs built from the ShadowCalculated template in the first
        // instrument selection. Each one is deleted, and the result is true if any deletion
        // reported true.
        var shadowCalculatedPrograms = sessionData.InstrumentSelection.AsEnumerable().First().Programs.ProgramSetups.Where(program => program.ProgramTemplate.Equals(ShadowCalculatedTemplate)).Select(program => program.ProgramId);

        var result = false;
        foreach (var programId in shadowCalculatedPrograms)
        {
            result |= programEngine.Delete(sessionData, programId.ToProgramSlot());
        }

        return result;
    }

    private static bool UpdateStringProdReg(ProdRegsUnit unit, string unitName, string value)
    {
        // SingleOrDefault throws when two entries share the name. A missing entry returns false
        // and nothing changes.
        var unitEntry = unit.StringValue.SingleOrDefault(e => e.Name == unitName);
        if (unitEntry is null)
        {
            return false;
        }

        // The value is written even when it is equal, but the return value reports only an actual
        // change.
        var isUpdated = unitEntry.Value != value;
        unitEntry.Value = value;

        return isUpdated;
    }

    private static bool ValidateLocalVC(InstrumentSelectionData instrumentSelectionData, ProdRegsUnit prodRegsUnit, IQueryVariabilityModel queryVariabilityModel)
    {
        // The && chain short-circuits, so the entry is disabled only for a single-push-button-only
        // instrument whose variant is MutePriority.
        return ValidateSettingsHelper.HasSinglePushButtonOnly(instrumentSelectionData.InstrumentKey) &&
               string.Equals(queryVariabilityModel.GetVariant(instrumentSelectionData.InstrumentKey.ToHearingDeviceConfiguration(), "FVM.SinglePushbuttonPriority"), "FVM.SinglePushbuttonPriority.MutePriority") &&
               UpdateStringProdReg(prodRegsUnit, "LocalVolumeControlEnable", "Disable");
    }

    private static bool ValidateControlDirection(InstrumentSelectionData instrumentSelectionData, ProdRegsUnit prodRegsUnit)
    {
        // A single push button gives direction Up; otherwise the direction is NotAvailable.
        var direction = ValidateSettingsHelper.HasSinglePushButton(instrumentSelectionData.InstrumentKey) ? "Up" : "NotAvailable";
        return UpdateStringProdReg(prodRegsUnit, "ControlDirection", direction);
    }

    private static bool ValidateRealEarData(StrictSide side, Sideable<RealEarData> realEarData)
    {
        // Copies the fitted side's angle to the other side. Example: fitted 45 and other 0 makes
        // the other 45 and returns true; equal angles return false.
        if (realEarData.Value(side.Flip()).FreeFieldAngle != realEarData.Value(side).FreeFieldAngle)
        {
            realEarData.Value(side.Flip()).FreeFieldAngle = realEarData.Value(side).FreeFieldAngle;
            return true;
        }

        return false;
    }
}

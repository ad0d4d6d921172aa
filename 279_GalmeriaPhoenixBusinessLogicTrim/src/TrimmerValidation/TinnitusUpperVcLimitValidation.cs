/*
 * Keeps the tinnitus sound generator's local volume-control limits consistent after a trimmer
 * change. ValidateTrimmers takes the locator from the change action and dispatches on the trimmer
 * name. Shaping and MPO changes recompute the upper limit for the locator's side, and noise
 * changes recompute it for every side. Tinnitus on/off and VC on/off changes recompute limits
 * across sides and programs, and they return further trimmers that must be validated or reset.
 * Each path wraps a side's prod regs in a ProdRegsInfo and caps the engine's validated upper limit
 * by the HCP maximum, writing the result through the tinnitus engine or straight into the prod
 * regs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation.Tinnitus;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.BusinessLogic.ProdRegsOld;
// using Galmeria.Phoenix.Sides;

#nullable enable

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

/// <summary>
/// Registered as a singleton under both the interface and its own type; the instance keeps only the
/// injected services below, so nothing is carried between calls.
/// </summary>
[Export(new[] { typeof(ITrimmersValidation), typeof(TinnitusUpperVcLimitValidation) }, IsSingleton = true)]
internal class TinnitusUpperVcLimitValidation : ITrimmersValidation {
    // Supplies the validated upper VC limit and writes adjusted upper and lower limits back into
    // the prod regs.
    private readonly ITinnitusEngine tinnitusEngine;
    private readonly IProgramInfoHandler programInfoHandler;
    private readonly VolumeControlOnOffValidation volumeControlOnOffValidation;
    // Creates a fresh helper per call from the arguments; the helper decides whether tinnitus
    // local VC is enabled for a program.
    private readonly ITinnitusLocalVolumeControlHelperFactory tinnitusVolumeControlHelperFactory;

    [ImportingConstructor]
    public TinnitusUpperVcLimitValidation(
        ITinnitusEngine tinnitusEngine,
        IProgramInfoHandler programInfoHandler,
        VolumeControlOnOffValidation volumeControlOnOffValidation,
        ITinnitusLocalVolumeControlHelperFactory factory) {
        this.tinnitusEngine = tinnitusEngine;
        this.programInfoHandler = programInfoHandler;
        this.volumeControlOnOffValidation = volumeControlOnOffValidation;
        this.tinnitusVolumeControlHelperFactory = factory;
    }

    public string Name => nameof(TinnitusUpperVcLimitValidation);

    // Shaping, MPO and noise cases only rewrite limits and fall through to an empty result, while
    // the tinnitus and VC on/off cases return trimmers that need further validation.
    public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments) {
        // GetLocator accepts both string and matrix actions, so the dispatch below sees either
        // kind.
        var locator = GetLocator(arguments.ChangeAction);
        switch (locator.Name) {
            case "TinnitusOnOff":
                return HandleTinnitusOnOff(locator, arguments);
            case "OverallVolume":
            case "Collapsed3MPO":
            case "Collapsed6MPO":
            case "FilterSettingsStore":
            case "CollapsedFilterSettingsStore":
            case "Collapsed3ShapingLevel":
            case "Collapsed6ShapingLevel":
            case "Collapsed16ShapingLevel":
            case "MPO":
            case "MPOLegalization":
            case "CollapsedMPO":
            case "Collapsed16MPO":
                // Only the side and program slot named by the locator are recalculated.
                HandleShapingLevel(locator, arguments);
                break;
            case "AmplitudeModulation":
            case "NoiseType":
                // Noise type and modulation changes recalculate every side for the locator's
                // program; the locator's side is ignored.
                HandleShapingLevelAllSides(locator, arguments);
                break;
            case "BinauralTinnitusVolumeControlOnOff":
                return HandleTinnitusVCBinauralCoordination(arguments);
            case "TinnitusVolumeControlOnOff":
                return this.HandleVcOnOff(arguments);
            default:
                // Any trimmer name not listed above throws rather than being silently accepted.
                throw new ArgumentException("Unrecognized trimmer for the string trimmer action!", nameof(arguments));
        }

        return Array.Empty<TrimmerLocator>();
    }

    // Applies a tinnitus on/off change for one program slot, then returns the VC trimmers that
    // must be reset because the sides may no longer match.
    private IEnumerable<TrimmerLocator> HandleTinnitusOnOff(TrimmerLocator locator, TrimmerValidateArguments arguments) {
        var programSlot = DecodeProgramSlot(locator);
        var programId = ProdRegsUtil.ProgramSlotToProgramId(programSlot);

        // GetValue only accepts a TrimmerAction, so a matrix action for this trimmer throws here
        // even though GetLocator accepted it.
        var tinnitusOnOffValue = GetValue(arguments.ChangeAction);
        var helper = tinnitusVolumeControlHelperFactory.Create(arguments);
        IEnumerable<TrimmerLocator> trimmersToResetForSideDetachment = Array.Empty<TrimmerLocator>();

        // When the helper reports that the VC state changed, both VC on/off trimmers present in
        // TrimmersToValidate are returned so they get reset.
        if (helper.UpdateVolumeControlAfterTinnitusStateChange(arguments, programId, tinnitusOnOffValue)) {
            trimmersToResetForSideDetachment = arguments.TrimmersToValidate
                .Where(t => t.Name == "TinnitusVolumeControlOnOff" || t.Name == "VolumeControlOnOff");
        }

        // With no HIProdRegs, nothing is limited or synchronized and only the reset list is
        // returned.
        if (arguments.ProdRegs.HIProdRegs is { } hiProdRegsSideable) {
            // Validate the new tinnitus state
            // When the TSG is enabled, we have to limit the tinnitus volume to the maximum allowed by the legalization
            // When the TSG will be disabled, these prod regs will be irrelevant
            if (tinnitusOnOffValue == "On") {
                // Capacity two matches the left and right strict sides.
                var prodRegs = new List<ProdRegsInfo>(2);
                // Starting at zero means that if no side has tinnitus VC enabled, MaxGlobal ends
                // up 0 on every side.
                var maxGlobalLimit = 0.0;
                foreach (var side in hiProdRegsSideable.StrictSides()) {
                    var tinnitusProdRegs = new ProdRegsInfo(hiProdRegsSideable.Value(side), programId, helper);
                    if (tinnitusProdRegs.IsTsgVcEnabled) {
                        var volumeLimitProdRegs = tinnitusProdRegs.MaxHcpLimitProdRegs;
                        // The local limit is the smaller of the engine's safe steps and the HCP
                        // maximum, e.g. safe 8 and HCP 6 give 6.
                        var maxSteps = Math.Min(GetSafeSteps(arguments, side, programSlot), volumeLimitProdRegs.Value);
                        tinnitusProdRegs.MaxLocal.Value = maxSteps;
                        maxGlobalLimit = Math.Max(maxGlobalLimit, maxSteps);
                    } else {
                        // A side without tinnitus VC gets a local maximum of 0, which also leaves
                        // maxGlobalLimit untouched.
                        tinnitusProdRegs.MaxLocal.Value = 0;
                    }

                    // Only when every program 1 to 4 has the generator on, this side's VC is
                    // enabled and a LocalVolumeControlEnable prod reg for this side is queued for
                    // legalization with value Enable, are the general VC trimmers disabled and put
                    // ahead of the reset list.
                    if (tinnitusProdRegs.SignalGeneratorOnAllPrograms && tinnitusProdRegs.IsTsgVcEnabled && arguments.ProdRegsToLegalize.FirstOrDefault(p => p.Name == "LocalVolumeControlEnable" && p.Unit == "LocalControl" && p.Side == side) is {} locatorToLegalize) {
                        if (ProdRegsUtil.Find(arguments.ProdRegs, locatorToLegalize) is StringProdRegs { Value: "Enable" }) {
                            trimmersToResetForSideDetachment = volumeControlOnOffValidation.DisableTrimmers(arguments).Concat(trimmersToResetForSideDetachment);
                        }
                    }
                    
                    prodRegs.Add(tinnitusProdRegs);
                }

                // Needs a second pass because the global maximum is only known once every side is
                // processed, e.g. left 6 and right 0 give MaxGlobal 6 on both.
                foreach (var tinnitusProdRegs in prodRegs) {
                    tinnitusProdRegs.MaxGlobal.Value = maxGlobalLimit;
                }
            }

            // According to requirements Task 1406572 we should change program to avoid leaving dummy program detached from other side
            foreach (var instrumentProdRegs in hiProdRegsSideable.AsEnumerable()) {
                // Runs for every instrument whether tinnitus was switched on or off.
                programInfoHandler.SynchronizeTinnitusState(instrumentProdRegs);
            }
        }
        // ToArray evaluates the lazy Where and Concat now, so the result no longer depends on
        // later changes to the arguments.
        return trimmersToResetForSideDetachment.ToArray();
    }

    // Recomputes the upper VC limit for the single side and program named by the locator.
    private void HandleShapingLevel(TrimmerLocator locator, TrimmerValidateArguments arguments) {
        var programSlot = DecodeProgramSlot(locator);
        var programId = ProdRegsUtil.ProgramSlotToProgramId(programSlot);
        var side = DecodeSide(locator);

        var helper = tinnitusVolumeControlHelperFactory.Create(arguments);

        var maxSteps = 0.0;
        // A missing instrument on that side or missing tinnitus prod regs make the ProdRegsInfo
        // constructor throw.
        var tinnitusProdRegs = new ProdRegsInfo(arguments.ProdRegs.HIProdRegs.Value(side), programId, helper);
        if (tinnitusProdRegs.IsTsgVcEnabled) {
            var volumeLimitProdRegs = tinnitusProdRegs.MaxHcpLimitProdRegs;
            maxSteps = Math.Min(GetSafeSteps(arguments, side, programSlot), volumeLimitProdRegs.Value);
        }
        // Called even when VC is disabled, in which case the upper limit is pushed down to 0.
        tinnitusEngine.AdjustUpperVCLimit(arguments.ProdRegs, side, programId, maxSteps);
    }

    // Same calculation as HandleShapingLevel, repeated for each strict side of the locator's
    // program.
    private void HandleShapingLevelAllSides(TrimmerLocator locator, TrimmerValidateArguments arguments) {
        var programSlot = DecodeProgramSlot(locator);
        var programId = ProdRegsUtil.ProgramSlotToProgramId(programSlot);

        var hiProdRegsSideable = arguments.ProdRegs.HIProdRegs;

        var helper = tinnitusVolumeControlHelperFactory.Create(arguments);

        foreach (var side in hiProdRegsSideable.StrictSides()) {
            var maxSteps = 0.0;
            var tinnitusProdRegs = new ProdRegsInfo(hiProdRegsSideable.Value(side), programId, helper);
            if (tinnitusProdRegs.IsTsgVcEnabled) {
                var volumeLimitProdRegs = tinnitusProdRegs.MaxHcpLimitProdRegs;
                maxSteps = Math.Min(GetSafeSteps(arguments, side, programSlot), volumeLimitProdRegs.Value);
            }

            tinnitusEngine.AdjustUpperVCLimit(arguments.ProdRegs, side, programId, maxSteps);
        }
    }

    // Recomputes upper and lower limits for programs 1 to 4 on every side after the binaural VC
    // coordination flag changes, collecting MaxWearingTimeMaxVC locators whose upper limit moved.
    private IEnumerable<TrimmerLocator> HandleTinnitusVCBinauralCoordination(TrimmerValidateArguments arguments) {
        var routeDummyLocators = new List<TrimmerLocator>();
        var helper = tinnitusVolumeControlHelperFactory.Create(arguments);
        foreach (var side in arguments.ProdRegs.HIProdRegs.StrictSides()) {
            // A side listed by StrictSides without an instrument throws instead of being skipped.
            var prodRegs = arguments.ProdRegs.HIProdRegs?.Value(side)
                           ?? throw new ArgumentException("No instrument on the requested side: " + side, nameof(arguments));
            // The HCP maximum is read once per side, from the first program that has VC enabled,
            // and reused for the rest.
            DoubleProdRegs? globalMaxHcpLimitProdRegs = null;
            foreach (var unit in prodRegs.ProgramUnits) {
                var programId = unit.ProgramId;
                // Programs outside One to Four carry no tinnitus settings and are skipped.
                if (programId is not (>= ProgramId.One and <= ProgramId.Four)) {
                    continue;
                }

                var tinnitusProdRegs = new ProdRegsInfo(prodRegs, programId, helper);
                // Programs whose signal generator is Off are left unchanged, both upper and lower
                // limits.
                if (tinnitusProdRegs.SoundGeneratorOnProdRegs.Value == "Off") {
                    continue;
                }

                // The old local maximum is captured before AdjustUpperVCLimit so a change can be
                // detected afterwards.
                var maxOldSteps = tinnitusProdRegs.MaxLocal.Value;
                var maxSteps = 0.0;
                if (tinnitusProdRegs.IsTsgVcEnabled) {
                    globalMaxHcpLimitProdRegs ??= tinnitusProdRegs.MaxHcpLimitProdRegs;
                    maxSteps = Math.Min(GetSafeSteps(arguments, side, programId.ToStandardProgramSlot()), globalMaxHcpLimitProdRegs.Value);
                }

                tinnitusEngine.AdjustUpperVCLimit(arguments.ProdRegs, side, programId, maxSteps);
                // This code presupposes that the binaural link also works in the opposite program:
                // if slightly changes of max VC of the current program leads to changes of max VC of the other one, this is how it ends
                if (Math.Abs(maxSteps - maxOldSteps) > 1e-6) {
                    var programSlotToCheck = programId.ToStandardProgramSlot();
                    // SingleOrDefault tolerates a missing MaxWearingTimeMaxVC locator but throws
                    // if more than one matches.
                    var locator = arguments.TrimmersToValidate.SingleOrDefault(item => item.Side == side && item.ProgramSlot == programSlotToCheck && item.Name == "MaxWearingTimeMaxVC");
                    if (locator != null) {
                        routeDummyLocators.Add(locator);
                    }
                }

                // The lower limit is reset to the HCP minimum for every active program, whether or
                // not VC is enabled.
                tinnitusEngine.AdjustLowerVCLimit(arguments.ProdRegs, side, programId, tinnitusProdRegs.MinHcpLimitProdRegs.Value);
            }
        }

        return routeDummyLocators;
    }

    // Same per-side, per-program recalculation as the binaural coordination path, run after the
    // tinnitus VC on/off trimmer changes.
    private IEnumerable<TrimmerLocator> HandleVcOnOff(TrimmerValidateArguments arguments) {
        var routeDummyLocators = new List<TrimmerLocator>();
        var helper = tinnitusVolumeControlHelperFactory.Create(arguments);
        foreach (var side in arguments.ProdRegs.HIProdRegs.StrictSides()) {
            var prodRegs = arguments.ProdRegs.HIProdRegs?.Value(side)
                           ?? throw new ArgumentException("No instrument on the requested side: " + side, nameof(arguments));

            DoubleProdRegs? globalMaxHcpLimitProdRegs = null;
            foreach (var unit in prodRegs.ProgramUnits) {
                var programId = unit.ProgramId;
                if (programId is not (>= ProgramId.One and <= ProgramId.Four)) {
                    continue;
                }

                var tinnitusProdRegs = new ProdRegsInfo(prodRegs, programId, helper);
                if (tinnitusProdRegs.SoundGeneratorOnProdRegs.Value == "Off" ) {
                    continue;
                }

                var maxSteps = 0.0;
                var maxOldSteps = tinnitusProdRegs.MaxLocal.Value;
                if (tinnitusProdRegs.IsTsgVcEnabled) {
                    globalMaxHcpLimitProdRegs ??= tinnitusProdRegs.MaxHcpLimitProdRegs;
                    // Example: safe steps 5 and HCP maximum 7 give 5; with VC disabled maxSteps
                    // stays 0.
                    maxSteps = Math.Min(GetSafeSteps(arguments, side, programId.ToStandardProgramSlot()), globalMaxHcpLimitProdRegs.Value);
                }

                tinnitusEngine.AdjustUpperVCLimit(arguments.ProdRegs, side, programId, maxSteps);
                // This code presupposes that the binaural link also works in the opposite program:
                // if slightly changes of max VC of the current program leads to changes of max VC of the other one, this is how it ends
                if (Math.Abs(maxSteps - maxOldSteps) > 1e-6) {
                    var programSlotToCheck = programId.ToStandardProgramSlot();
                    // Single requires exactly one matching MaxWearingTimeMaxVC locator for this
                    // side and slot; none or several throws.
                    var locator = arguments.TrimmersToValidate.Single(item => item.Side == side && item.ProgramSlot == programSlotToCheck && item.Name == "MaxWearingTimeMaxVC");
                    routeDummyLocators.Add(locator);
                }

                tinnitusEngine.AdjustLowerVCLimit(arguments.ProdRegs, side, programId, tinnitusProdRegs.MinHcpLimitProdRegs.Value);
            }
        }

        return routeDummyLocators;
    }

    // Builds a SessionData from the arguments on each call and asks the engine for the validated
    // upper limit of that side and slot.
    private double GetSafeSteps(TrimmerValidateArguments arguments, StrictSide side, ProgramSlot slot) {
        var sessionData = new SessionData() { ClientData = arguments.ClientData, HISystemConfiguration = arguments.ProdRegs, InstrumentSelection = arguments.InstrumentSelectionData };
        var limit = tinnitusEngine.GetValidatedUpperVCLimit(sessionData, side, slot);
        return limit;
    }

    private static StrictSide DecodeSide(TrimmerLocator locator) {
        // A locator without a side cannot be handled by the per-side shaping path and throws.
        return locator.Side ?? throw new ArgumentException("Side not specified in the locator", nameof(locator));
    }

    private static ProgramSlot DecodeProgramSlot(TrimmerLocator locator) {
        // Every handler that reads a program from the locator requires its slot to be set.
        return locator.ProgramSlot ?? throw new ArgumentException("Program slot not specified in the locator", nameof(locator));
    }

    // Only string trimmer actions carry the On/Off value read here.
    private static string GetValue(object changeAction) {
        if (changeAction is TrimmerAction action)
            return action.Value;
        throw new ArgumentException("A string trimmer action expected", nameof(changeAction));
    }

    // Reads the locator from either kind of action; any other object throws.
    private static TrimmerLocator GetLocator(object changeAction) {
        switch (changeAction) {
            case TrimmerAction stringAction:
                return stringAction.Locator;
            case MatrixTrimmerAction matrixAction:
                return matrixAction.Locator;
        }
        throw new ArgumentException("Unsupported kind of a trimmer action", nameof(changeAction));
    }

    /// <summary>
    /// A collection of the prodregs needed for the calculation of the local volume control max limit.
    /// </summary>
    private sealed class ProdRegsInfo {
        private const string MsgNoTinnitusProdRegs = "Required Tinnitus VC ProdRegs not found!";
        /// <summary>
        /// Fields are captured in the constructor from the one instrument and program it was built
        /// for; only the HCP minimum is filled in lazily.
        /// </summary>
        private readonly ProdRegsUnit[]? generalProdRegs;
        private readonly ProgramProdRegs? programProdRegs;
        private readonly ProdRegsUnit? volumeProdRegsUnit;
        private readonly StringProdRegs? isEnabledProdRegs;
        private readonly ProgramProdRegs[]? programUnits;

        private DoubleProdRegs? minHcpLimitProdRegs;

        /// <summary>
        /// Throws when the prod regs are null, when the program is not found, or when the local
        /// maximum or enable flag cannot be read, so a constructed instance always has MaxLocal and
        /// the enable flag.
        /// </summary>
        public ProdRegsInfo(HIProdRegs prodRegs, ProgramId programId, ITinnitusLocalVolumeControlHelper helper) {
            if (prodRegs == null) {
                throw new ArgumentException(MsgNoTinnitusProdRegs, nameof(prodRegs));
            }

            this.generalProdRegs = prodRegs.GeneralUnits;
            this.programProdRegs = prodRegs.GetProgramProdRegs(programId);
            this.programUnits = prodRegs.ProgramUnits;
            if (programProdRegs != null) {
                volumeProdRegsUnit = programProdRegs.GetProgramProdRegsUnit("TinnitusVolume");
                MaxLocal = volumeProdRegsUnit.GetDoubleProdRegs("VolumeControlMaxLimitLocal");
                isEnabledProdRegs = helper.TinnitusLocalVolumeControlProdRegs(prodRegs, programId);
            }

            if (MaxLocal == null || isEnabledProdRegs == null) {
                throw new ArgumentException(MsgNoTinnitusProdRegs, nameof(prodRegs));
            }

            // Only the exact value Enable counts as enabled; any other string means disabled.
            IsTsgVcEnabled = isEnabledProdRegs.Value == "Enable";
        }

        public DoubleProdRegs MaxLocal { get; }

        public bool IsTsgVcEnabled { get; }

        /// <summary>
        /// False as soon as any program 1 to 4 has SignalGeneratorOn set to Off; a program without
        /// that prod reg counts as on, and no matching programs give true.
        /// </summary>
        public bool SignalGeneratorOnAllPrograms {
            get {
                foreach (var p in programUnits!.Where(p => p.ProgramId is >= ProgramId.One and <= ProgramId.Four)) {
                    if (p.GetProgramProdRegsUnit("TinnitusSound").GetStringProdRegs("SignalGeneratorOn") is { Value: "Off" }) {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Read again on every access from the general TinnitusVolumeHCP unit and throws if
        /// VolumeControlMax is missing.
        /// </summary>
        public DoubleProdRegs MaxHcpLimitProdRegs {
            get {
                DoubleProdRegs? result = null;
                if (generalProdRegs != null) {
                    var tinnitusHcplimitUnit = Array.Find(generalProdRegs, u => u.Name == "TinnitusVolumeHCP");
                    result = tinnitusHcplimitUnit.GetDoubleProdRegs("VolumeControlMax");
                }

                if (result == null) {
                    throw new ArgumentException(MsgNoTinnitusProdRegs);
                }

                return result;
            }
        }

        /// <summary>
        /// Unlike the maximum, the HCP minimum is cached after the first successful lookup and then
        /// reused.
        /// </summary>
        public DoubleProdRegs MinHcpLimitProdRegs {
            get {
                if (minHcpLimitProdRegs == null) {
                    if (generalProdRegs != null) {
                        var tinnitusHcplimitUnit = Array.Find(generalProdRegs, u => u.Name == "TinnitusVolumeHCP");
                        minHcpLimitProdRegs = tinnitusHcplimitUnit.GetDoubleProdRegs("VolumeControlMin");
                    }

                    if (minHcpLimitProdRegs == null) {
                        throw new ArgumentException(MsgNoTinnitusProdRegs);
                    }
                }

                return minHcpLimitProdRegs;
            }
        }

        /// <summary>
        /// Reads this program's SignalGeneratorOn value and throws when the program or that prod
        /// reg is missing.
        /// </summary>
        public StringProdRegs SoundGeneratorOnProdRegs {
            get {
                StringProdRegs? result = null;
                if (programProdRegs != null) {
                    var tinnitusSoundProdRegsUnit = programProdRegs.GetProgramProdRegsUnit("TinnitusSound");
                    result = tinnitusSoundProdRegsUnit.GetStringProdRegs("SignalGeneratorOn");
                }

                if (result == null) {
                    throw new ArgumentException(MsgNoTinnitusProdRegs);
                }

                return result;
            }
        }

        public DoubleProdRegs MaxGlobal {
            get {
                // The volume unit is assigned whenever programProdRegs was found, which a
                // successfully constructed instance guarantees.
                var result = volumeProdRegsUnit!.GetDoubleProdRegs("VolumeControlMaxLimitGlobal");

                if (result == null) {
                    throw new ArgumentException(MsgNoTinnitusProdRegs);
                }

                return result;
            }
        }
    }
}

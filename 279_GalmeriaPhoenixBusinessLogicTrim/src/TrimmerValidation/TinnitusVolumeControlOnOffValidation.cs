/*
 * Validates tinnitus volume-control on/off trimmers by combining local volume-control state, the
 * tinnitus signal generator setting and the current prod regs. ValidateTrimmers takes a
 * single-instrument path or a binaural path. Both paths clamp the volume-control limits and merge
 * their own locators with those from the tinnitus upper VC limit validation, dropping duplicates.
 * The binaural path narrows arguments.TrimmersToValidate so the control-direction helper sees
 * fewer trimmers, then restores the list. It also writes Disable into the binaural tinnitus VC
 * registers when either side's local VC is off.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation.Tinnitus;
using Galmeria.Phoenix.Composition;

/// <summary>
/// Registered under this name as a singleton ITrimmersValidation, so one instance and its injected
/// helpers serve every validation call.
/// </summary>
[Export("TinnitusVolumeControlOnOffValidation", new[] { typeof(ITrimmersValidation) }, IsSingleton = true)]
internal class TinnitusVolumeControlOnOffValidation : ITrimmersValidation, ILoggable
{
    // The control-direction helper is used only on the binaural path, and the volume control
    // on/off validation only to obtain trimmers to disable.
    private readonly ControlDirectionValidationHelper controlDirectionValidation;
    private readonly TinnitusUpperVcLimitValidation vcValidation;
    private readonly VolumeControlOnOffValidation volumeControlOnOffValidation;
    private readonly ITinnitusLocalVolumeControlHelperFactory tinnitusVolumeControlHelperFactory;

    [ImportingConstructor]
    public TinnitusVolumeControlOnOffValidation(
        ControlDirectionValidationHelper controlDirectionValidation,
        TinnitusUpperVcLimitValidation vcValidation,
        VolumeControlOnOffValidation volumeControlOnOffValidation,
        ITinnitusLocalVolumeControlHelperFactory factory,
        [Instance(IsOptional = true)] ILogging<TinnitusVolumeControlOnOffValidation> logging = null)
    {
        this.Logging = logging;
        this.controlDirectionValidation = controlDirectionValidation;
        this.vcValidation = vcValidation;
        this.volumeControlOnOffValidation = volumeControlOnOffValidation;
        this.tinnitusVolumeControlHelperFactory = factory;
    }

    public ILogging Logging { get; private set; }

    public string Name => "TinnitusVolumeControlOnOffValidation";

    public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
    {
        // The helper is built from this call's arguments and is used by both paths below.
        ITinnitusLocalVolumeControlHelper vcHelper = this.tinnitusVolumeControlHelperFactory.Create(arguments);
        // The single-instrument path runs outside the try block, so exceptions thrown here reach
        // the caller instead of being logged.
        if (!arguments.InstrumentSelectionData.HasBoth())
        {
            // When the binaural tinnitus range is reduced, VolumeControlMax is clamped to at most
            // 5.0 and VolumeControlMin to at least -5.0. For example, a max of 8.0 becomes 5.0.
            arguments.ValidateVolumeControlValues();

            // Everything in TrimmersToValidate except the binaural program change, binaural
            // tinnitus VC and control-direction trimmers is kept for the result; the array itself
            // is not changed.
            var filteredLocators = arguments.TrimmersToValidate.Where(
                l => l.Name != TrimmerNames.BinauralProgramChangeOnOff
                     && l.Name != TrimmerNames.BinauralTinnitusVolumeControlOnOff && l.Name != TrimmerNames.ControlDirectionOnOff).ToList();

            StrictSide[] sides = arguments.InstrumentSelectionData.StrictSides().AsEnumerable().ToArray();
            // First throws if the sequence of strict sides is empty.
            StrictSide side = sides.First();

            // More trimmers are disabled only when no program 0 to 3 on this side has its signal
            // generator Off and local VC is enabled on that side.
            if (SignalGeneratorOnAllPrograms(arguments.ProdRegs.HIProdRegs.Value(side).ProgramUnits)
                && vcHelper.IsTinnitusLocalVolumeControlEnabled(arguments, side))
            {
                // Reads this side's LocalVolumeControlEnable register in the LocalControl unit
                // from the current prod regs, not from the trimmer list.
                HiProdRegsLocator localityLocator = arguments.ProdRegsToLegalize.FirstOrDefault(
                    p => p.Name == TrimmerNames.LocalVolumeControlEnable && p.Unit == "LocalControl"
                                                                         && p.Side == side);
                if ((ProdRegsUtil.Find(arguments.ProdRegs, localityLocator) as StringProdRegs).Value == "Enable")
                {
                    IEnumerable<TrimmerLocator> tl = this.volumeControlOnOffValidation.DisableTrimmers(arguments);
                    filteredLocators.AddRange(tl);
                }
            }

            // Distinct drops locators returned both here and by the upper VC limit validation.
            return filteredLocators.Concat(this.vcValidation.ValidateTrimmers(arguments)).Distinct();
        }
        // When every instrument has local control, a trimmer change on one side is mirrored to the
        // other. For example, a Left action sets the Right state to the action's value.
        if (arguments.InstrumentSelectionData.AsEnumerable().All(i => i.InstrumentKey.HasLocalControl()))
        {
            // Only a TrimmerAction is mirrored; any other change action (such as a matrix action)
            // is skipped here.
            var tChangeAction = arguments.ChangeAction as TrimmerAction;
            if (tChangeAction?.Locator.Side is { } side)
            {
                var listeningSide = side.Flip();
                vcHelper.SetTinnitusLocalVolumeControlState(arguments, listeningSide, tChangeAction.Value);
            }
        }

        // An InvalidOperationException or NullReferenceException thrown from here on is logged and
        // gives an empty result; register values changed before the throw stay changed.
        try
        {
            bool lvcfrontDisabled = !vcHelper.IsTinnitusLocalVolumeControlEnabled(arguments, StrictSide.Left);
            bool lvcrearDisabled = !vcHelper.IsTinnitusLocalVolumeControlEnabled(arguments, StrictSide.Right);
            var filteredLocatorsToDisable = new List<TrimmerLocator>();

            // If either side's local VC is off, every queued BinauralTinnitusVolumeControl
            // register is forced to Disable.
            if (lvcfrontDisabled || lvcrearDisabled)
            {
                var vcProdRegsUpdated = false;
                foreach (var p in arguments.ProdRegsToLegalize.Where(item => item.Name.Equals(TrimmerNames.BinauralTinnitusVolumeControl)))
                {
                    var p1 = (StringProdRegs)ProdRegsUtil.Find(arguments.ProdRegs, p);
                    if (p1.Value != TrimmerNames.Disable)
                    {
                        p1.Value = TrimmerNames.Disable;
                        vcProdRegsUpdated = true;
                    }
                }

                // The binaural tinnitus VC on/off locator is reported only if a register actually
                // changed. Single throws, sending control to the catch, unless TrimmersToValidate
                // holds exactly one such locator.
                if (vcProdRegsUpdated)
                {
                    var binauralVcLocator = arguments.TrimmersToValidate.Single(item => item.Name == TrimmerNames.BinauralTinnitusVolumeControlOnOff);
                    filteredLocatorsToDisable.Add(binauralVcLocator);
                }
            }

            // RemoveLocators returns the array as it was before removal, so btvcLocators keeps the
            // full list for the restore below. Each call narrows TrimmersToValidate further.
            var btvcLocators = TinnitusValidationHelper.RemoveLocators(arguments, TrimmerNames.BinauralTinnitusVolumeControlOnOff);
            TinnitusValidationHelper.RemoveLocators(arguments, TrimmerNames.MaxWearingTimeMaxVC);

            IEnumerable<TrimmerLocator> filteredLocators = null;

            var volumeControlsDisabled = false;
            // Only the left side's programs are checked for the signal generator here.
            // DisableTrimmers runs when local VC is on for at least one side and either side's
            // LocalVolumeControlEnable register reads Enable.
            if (SignalGeneratorOnAllPrograms(arguments.ProdRegs.HIProdRegs.Left.ProgramUnits))
            {
                if (!lvcfrontDisabled || !lvcrearDisabled)
                {
                    HiProdRegsLocator leftLocalityLocator = arguments.ProdRegsToLegalize.FirstOrDefault(
                        p => p.Name == TrimmerNames.LocalVolumeControlEnable && p.Unit == "LocalControl"
                                                                             && p.Side == StrictSide.Left);

                    HiProdRegsLocator rightLocalityLocator = arguments.ProdRegsToLegalize.FirstOrDefault(
                        p => p.Name == TrimmerNames.LocalVolumeControlEnable && p.Unit == "LocalControl"
                                                                             && p.Side == StrictSide.Right);

                    if ((ProdRegsUtil.Find(arguments.ProdRegs, leftLocalityLocator) as StringProdRegs).Value == "Enable"
                        || (ProdRegsUtil.Find(arguments.ProdRegs, rightLocalityLocator) as StringProdRegs).Value == "Enable")
                    {
                        filteredLocators = this.volumeControlOnOffValidation.DisableTrimmers(arguments);
                        volumeControlsDisabled = true;
                    }
                }
            }

            TinnitusValidationHelper.RemoveLocators(arguments, TrimmerNames.LocalVolumeControlEnable);
            TinnitusValidationHelper.RemoveLocators(arguments, TrimmerNames.BinauralVolumeControl);

            // The control-direction helper sees TrimmersToValidate without the four removed
            // trimmer names.
            var locators = this.controlDirectionValidation.ControlDirectionValidation(arguments);
            filteredLocatorsToDisable.AddRange(locators);

            // Restores the list as it was on entry to the try block, before the clamping and the
            // upper VC limit validation read it.
            arguments.TrimmersToValidate = btvcLocators;
            arguments.ValidateVolumeControlValues();
            if (volumeControlsDisabled)
            {
                filteredLocatorsToDisable.AddRange(filteredLocators);
            }

            return filteredLocatorsToDisable.Concat(this.vcValidation.ValidateTrimmers(arguments)).Distinct();
        }
        catch (InvalidOperationException e)
        {
            this.Log().Error(FormattableString.Invariant($"Can't do {this.Name} validation."), e);
            return Array.Empty<TrimmerLocator>();
        }
        catch (NullReferenceException e)
        {
            this.Log().Error(FormattableString.Invariant($"Can't do {this.Name} validation."), e);
            return Array.Empty<TrimmerLocator>();
        }
    }

    // Returns false at the first program with id 0 to 3 whose SignalGeneratorOn is Off. Any other
    // value counts as on, and true is also returned when no program falls in that range. For
    // example, On, On, Off, On for programs 0 to 3 gives false at program 2.
    private static bool SignalGeneratorOnAllPrograms(ProgramProdRegs[] programUnits)
    {
        var programs = programUnits.Where(p => (int)p.ProgramId >= 0 && (int)p.ProgramId <= 3).ToArray();
        foreach (var p in programs)
        {
            var unit = p.GetProgramProdRegsUnit("TinnitusSound");
            var swit = unit.GetStringProdRegs("SignalGeneratorOn");
            if (swit.Value == "Off")
            {
                return false;
            }
        }

        return true;
    }
}

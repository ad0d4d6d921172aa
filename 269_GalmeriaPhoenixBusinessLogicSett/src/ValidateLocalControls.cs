namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

[Export(typeof(IValidateLocalControls), IsSingleton = true)]
internal class ValidateLocalControls : IValidateLocalControls, ILoggable
{
    internal enum BinauralCapability { WL, WLwithMasterDisabled, NonWL }
    private const string Enable        = "Enable";

    private readonly IQueryVariabilityModel queryVariabilityModel;

    //// Tinnitus Volume Control related constants
    private const string FvmTinnitus = "FVM.TinnitusTreatment";
    private const string FvmTinnitusAvailable = "FVM.TinnitusTreatment.Available";

    //// VolumeControl Limit related constants
    private const string VolumeControlGlobalUnit = "VolumeControlGlobal";
    private const string StepTypeProdRegName = "Type";
    private const string MaxValueHcpProdRegName = "VolumeControlMaxLimitHCP";
    private const string MinValueHcpProdRegName = "VolumeControlMinLimitHCP";
    private const string VolumeControlUnit = "VolumeControl";
    private const string MinValueLocalProdRegName = "VolumeControlMinLimitLocal";
    private const string MaxValueLocalProdRegName = "VolumeControlMaxLimitLocal";
    private const string MinValueGlobalProdRegName = "VolumeControlMinLimitGlobal";
    private const string MaxValueGlobalProdRegName = "VolumeControlMaxLimitGlobal";

    public ILogging? Logging { get; private set; }
    private static IDictionary<ProgramId, int> UserPrograms { get; } =
        new Dictionary<ProgramId, int>
            {
                { ProgramId.Program1, 0 },
                { ProgramId.Program2, 1 },
                { ProgramId.Program3, 2 },
                { ProgramId.Program4, 3 },
            };

    [ImportingConstructor]
    public ValidateLocalControls(IQueryVariabilityModel queryVariabilityModel, 
        [Instance(IsOptional = true)] ILogging<ValidateLocalControls>? logging = null)
    {
        this.Logging = logging;
        this.queryVariabilityModel = queryVariabilityModel;
    }

    /// <summary>
    /// Because we suppress the event-handlers when we change a production register, we may end up with a few
    /// setting that does not obey the rules. Thereby this method is called in the Interactive Fitting when
    /// the production registers may not be correct in accordance with the rules, and checks and sets the
    /// registers corresponding to the rules.
    /// </summary>
    public bool Validate(SessionData sessionData)
    {
        // Both sides must be selected; with one or none, nothing is validated and false is
        // returned.
        if (sessionData?.InstrumentSelection == null || !sessionData.InstrumentSelection.HasBoth())
        {
            return false;
        }

        bool anyChange = false;

        if (HandleVolumeControl(sessionData, this.queryVariabilityModel))
        {
            anyChange = true;
            this.Log().Info(FormattableString.Invariant($"Volume Control changed"));
        }

        if (HandleTinnitusVolumeControl(sessionData, this.queryVariabilityModel))
        {
            anyChange = true;
            this.Log().Info(FormattableString.Invariant($"Tinnitus Volume Control changed"));
        }

        if (HandleProgramSelection(sessionData, this.queryVariabilityModel))
        {
            anyChange = true;
            this.Log().Info(FormattableString.Invariant($"Program Selection changed"));
        }

        if (HandleMuteControl(sessionData, this.queryVariabilityModel))
        {
            anyChange = true;
            this.Log().Info(FormattableString.Invariant($"Mute control changed"));
        }

        if (HandleControlDirection(sessionData))
        {
            anyChange = true;
            this.Log().Info(FormattableString.Invariant($"Control direction changed"));
        }

        if (HandleCallControl(sessionData, this.queryVariabilityModel))
        {
            anyChange = true;
            this.Log().Info(FormattableString.Invariant($"Call Control changed"));
        }

        // Range syncing runs last, after the local control settings for this call have been
        // corrected.
        if (HandleVCRange(sessionData, queryVariabilityModel))
        {
            anyChange = true;
            this.Log().Info(FormattableString.Invariant($"Volume control range (limits and/or step) changed"));
        }

        return anyChange;
    }

    private static bool HandleVolumeControl(SessionData sessionData, IQueryVariabilityModel queryVariabilityModel)
    {
        BinauralCapability binauralCapability = GetBinauralCapability(sessionData);
        bool anyChange = false;

        // Volume control is blocked when, on either side, tinnitus is on in all programs and local
        // tinnitus VC is enabled; then local and binaural VC are both disabled and nothing else in
        // this method runs.
        if (IsVolumeControlBlocked(sessionData))
        {
            foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
            {
                anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, side, "LocalControl", "LocalVolumeControlEnable", "Disable");
            }

            anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", "BinauralVolumeControl", "Disable");
            return anyChange;
        }

        // Binaural VC coordination is aligned before any local setting is checked, so the later
        // branches read the already-reconciled binaural value.
        anyChange |= SetBinauralCoordination(sessionData, binauralCapability, "BinauralVolumeControl");

        // Get the single pushbutton only instruments
        StrictSide[] singlePushButtonOnlySides = sessionData.InstrumentSelection.StrictSides().
            Where(side => sessionData.InstrumentSelection.Value(side).InstrumentKey.HasSinglePushButtonOnly()).
            ToArray();

        if (singlePushButtonOnlySides.Length == 2)
        {
            // Only single push button instruments
            switch (binauralCapability)
            {
                case BinauralCapability.NonWL:
                    // All instruments are non-wireless instruments -> left and right are ok(ish) → do nothing
                    // Special case of a single push button instrument:
                    // If the special FVM has set the single push button to default to mute priority,
                    // turn off LVC for the instruments with the SPB (they are SP-local control).
                    // This is done to avoid the strange situation of VC ON but SPB turns VC off.
                    //  FVM.SinglePushbuttonPriority: "MutePriority", "VolumeControlPriority", "NotSet"
                    foreach (var side in singlePushButtonOnlySides)
                    {
                        var instrumentId = sessionData.InstrumentSelection.Value(side);
                        string singlePushButtonVariant = queryVariabilityModel.GetVariant(instrumentId.InstrumentKey.ToHearingDeviceConfiguration(), "FVM.SinglePushbuttonPriority");
                        if (singlePushButtonVariant == "FVM.SinglePushbuttonPriority.MutePriority")
                        {
                            anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, side, "LocalControl", "LocalVolumeControlEnable", "Disable");
                        }
                    }
                    break;
                case BinauralCapability.WL:
                    // Both instruments are wireless → left and right may differ, so force them to be the same:
                    // - LocalControl.LocalVolumeControlEnable -> Enable | Disable
                    Sideable<string> axis = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, "LocalControl", "LocalVolumeControlEnable");
                    // With a mismatch, the side that is not Enable is set to Enable, so a
                    // disagreement always resolves to Enable on both sides.
                    if (axis.Left != axis.Right)
                    {
                        var key =  axis.Left == ValidateLocalControls.Enable ? StrictSide.Right : StrictSide.Left;
                        anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, key, "LocalControl", "LocalVolumeControlEnable", ValidateLocalControls.Enable);
                    }
                    // The binaural mode is ON: Keep VC on
                    anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", "BinauralVolumeControl", ValidateLocalControls.Enable);
                    break;
                // Wireless devices whose binaural master control is not enabled on both sides get
                // local VC disabled on both sides.
                case BinauralCapability.WLwithMasterDisabled:
                    anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "LocalControl", "LocalVolumeControlEnable", "Disable");
                    break;
            }

            return anyChange;
        }
        
        if (singlePushButtonOnlySides.Length == 1)
        {
            var singlePushButtonOnlySide = singlePushButtonOnlySides.First();
            var singlePushButtonOnlyInstrument = sessionData.InstrumentSelection.Value(singlePushButtonOnlySide);

            // check for handling special case of a single push button instrument:
            // If the special FVM has set the single push button to default to mute priority, turn off LVC for 
            // the instruments with the SPB (they are SP-local control).
            // This is done to avoid the strange situation of
            // VC turned on but SPB turns VC off.
            //  FVM.SinglePushbuttonPriority: "MutePriority", "VolumeControlPriority", "NotSet"
            if (binauralCapability is BinauralCapability.WLwithMasterDisabled or BinauralCapability.WL)
            {
                // If any of the instruments is wireless: disabling volume control should be enough
                anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, 
                    singlePushButtonOnlySide, "LocalControl", "LocalVolumeControlEnable", "Disable");
            }
            else if (binauralCapability == BinauralCapability.NonWL)
            {
                string singlePushButtonVariant = queryVariabilityModel.GetVariant(singlePushButtonOnlyInstrument.InstrumentKey.ToHearingDeviceConfiguration(), "FVM.SinglePushbuttonPriority");
                if (singlePushButtonVariant == "FVM.SinglePushbuttonPriority.MutePriority")
                {
                    anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, 
                        singlePushButtonOnlySide, "LocalControl", "LocalVolumeControlEnable", "Disable");
                }
            }
        }

        // All other instruments than the single push button only
        foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
        {
            // All sides except single push button only instruments
            if (singlePushButtonOnlySides.Contains(side))
            {
                continue;
            }

            InstrumentSelectionData instrument = sessionData.InstrumentSelection.Value(side);

            // A wheel with stop points disables local VC only when binaural VC reads Enable on
            // that side.
            if (instrument.InstrumentKey.HasWheelWithStopPoints())
            {
                // wheel with stop points: the wheel handles the LVC settings -> disable the LVC
                if (ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, side, "BinauralCoordination", "BinauralVolumeControl") == ValidateLocalControls.Enable)
                {
                    anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, side, "LocalControl", "LocalVolumeControlEnable", "Disable");
                }
            }
            else if (!instrument.InstrumentKey.HasAnyLocalControl())
            {
                // no local control on the instrument: disable the LVC
                anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, side, "LocalControl", "LocalVolumeControlEnable", "Disable");
            }
        }

        // For a fully wireless pair with no stop-point wheels, local VC disabled on both sides
        // turns binaural VC on.
        if (binauralCapability == BinauralCapability.WL)
        {
            // None of the instruments are have wheels with stop points and they are both disabled -> enable binaural
            if (
                !sessionData.InstrumentSelection.AsEnumerable().Any(i => i.InstrumentKey.HasWheelWithStopPoints()))
            {
                Sideable<string> prodReg = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, "LocalControl", "LocalVolumeControlEnable");
                if ((prodReg.Left == prodReg.Right) && (prodReg.Left == "Disable"))
                {
                    anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", "BinauralVolumeControl", ValidateLocalControls.Enable);
                }
            }
        }

        return anyChange;
    }

    private static bool HandleTinnitusVolumeControl(SessionData sessionData, IQueryVariabilityModel queryVariabilityModel)
    {
        if (sessionData?.InstrumentSelection == null || !sessionData.InstrumentSelection.HasBoth())
        {
            return false;
        }

        var instrumentId = sessionData.InstrumentSelection;

        Sideable<bool> tinnitusFunctionAvailable = new()
        {
            Left = queryVariabilityModel.GetVariants(instrumentId.Left.InstrumentKey.ToHearingDeviceConfiguration(), FvmTinnitus).Single() == FvmTinnitusAvailable,
            Right = queryVariabilityModel.GetVariants(instrumentId.Right.InstrumentKey.ToHearingDeviceConfiguration(), FvmTinnitus).Single() == FvmTinnitusAvailable
        };

        // Availability is the single variant of the tinnitus FVM; Single() throws if the model
        // returns none or more than one.
        if (tinnitusFunctionAvailable.Left != tinnitusFunctionAvailable.Right)
        {
            // If there is a mismatch between the instruments this function cannot handle it.
            return false;
        }

        if (tinnitusFunctionAvailable.Left == false)
        {
            //Both instruments does not have tinnitus feature therefore this function only reverts the binaural modes
            return false;
        }
        
        var binauralCapability = GetBinauralCapability(sessionData);
        bool anyChange = false;

        // Unlike the other binaural controls, a left/right mismatch here is resolved to Disable
        // rather than Enable.
        anyChange |= SetBinauralCoordination(sessionData, binauralCapability, "BinauralTinnitusVolumeControl", preferredState: "Disable");

        //Local Control (either Volume Control or   TSG )
        bool allInstrumentsHaveLocalControl = sessionData.InstrumentSelection.AsEnumerable().All(i => i.InstrumentKey.HasAnyLocalControl());

        var prodDefTinnitusVolumeControl = ValidateSettingsHelper.GetTinnitusVcEnableProperties(sessionData);

        // Syncing is skipped when any user program has the signal generator On on one side only,
        // since the per-program entries could not be paired.
        if (allInstrumentsHaveLocalControl && !HasTSGConflict(sessionData))
        {
            anyChange = SyncTinnitusVcEnable(sessionData, prodDefTinnitusVolumeControl, anyChange);
        }

        //Enforce Binaural TinnitusVolumeControl to "Disable" if all programs has Volume Control set to be Disable.
        //FV does not allow for user to configure TVC when VC is off.
        if (sessionData.InstrumentSelection.HasBoth() &&
            prodDefTinnitusVolumeControl.Item1.Right.All(v => v.Value  == "Disable")
            && prodDefTinnitusVolumeControl.Item1.Left.All(v => v.Value  == "Disable"))
        {
            anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", "BinauralTinnitusVolumeControl", "Disable");
        }
        else
        {
            // FV does not allow for user to configure TVC when max is at reduced step.
            // Also when only single push button instrument, FV sets:
            //      Volume control min limit to 0.
            //      Volume control max limit to 1.
            //      LocalVCA to Disable.
            //      TSG off .
            Sideable<double> prodDefVolumeControlMin = ValidateSettingsHelper.GetGeneralDoubleProdRegs(sessionData, "TinnitusVolumeHCP", "VolumeControlMin");
            Sideable<double> prodDefVolumeControlMax = ValidateSettingsHelper.GetGeneralDoubleProdRegs(sessionData, "TinnitusVolumeHCP", "VolumeControlMax");

            // The check uses the low end of the minimum range and the high end of the maximum
            // range, so only limits outside that whole span enable binaural tinnitus VC.
            double minimumReducedStep = TinnitusVolumeControlConstants.MinimumReducedStepRange[0];
            double maximumReducedStep = TinnitusVolumeControlConstants.MaximumReducedStepRange[1];

            // This applies when at least one side is a single push button only instrument.
            if (sessionData.InstrumentSelection.StrictSides().Where(side => sessionData.InstrumentSelection.Value(side).InstrumentKey.HasSinglePushButtonOnly()).Any())
            {
                if (prodDefVolumeControlMin.Any(x => x < minimumReducedStep) ||
                    prodDefVolumeControlMax.Any(x => x > maximumReducedStep))
                {
                    anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", "BinauralTinnitusVolumeControl", ValidateLocalControls.Enable);
                }
            }
        }

        return anyChange;
    }

    /// <summary>
    /// Synchronize the Volume Control Limit range(Global, Local, HCP) and Step Type 
    /// for the instrument with no local control in case of mixed mode scenario.
    /// </summary>
    [RQM(28416, "https://workitems.example/ccm/web/projects/Defects#action=com.ibm.team.workitem.viewWorkItem&id=28416")]
    [RQM(28688, "https://workitems.example/ccm/web/projects/Defects#action=com.ibm.team.workitem.viewWorkItem&id=28688")]
    [RQM(28858, "https://workitems.example/ccm/web/projects/Defects#action=com.ibm.team.workitem.viewWorkItem&id=28858")]
    private static bool HandleVCRange(SessionData sessionData, IQueryVariabilityModel queryVariabilityModel)
    {
        if (sessionData?.InstrumentSelection == null || !sessionData.InstrumentSelection.HasBoth())
        {
            return false;
        }

        var anyChange = false;
        var instrumentSelection = sessionData.InstrumentSelection;

        if (IsVCLimitAdjustable(instrumentSelection.Left.InstrumentKey , queryVariabilityModel) &&
            IsVCLimitAdjustable(instrumentSelection.Right.InstrumentKey , queryVariabilityModel))
        {
            // Range syncing applies only when both instruments allow adjustable VC limits and
            // exactly one of them has no local control; with zero or two such sides nothing
            // changes.
            var sideWithNoLocalCotrol = sessionData.InstrumentSelection.StrictSides()
                .Where(side => sessionData.InstrumentSelection.Value(side).InstrumentKey.HasNoLocalControl());
            
            if (sideWithNoLocalCotrol.Count() == 1)
            {
                var side = sideWithNoLocalCotrol.Single();
                anyChange = SynchronizeVCRangeRelatedProdRegs(sessionData, anyChange, side);
            }
        }

        return anyChange;
    }

    private static bool SynchronizeVCRangeRelatedProdRegs(SessionData sessionData, bool anyChange, StrictSide sideWithNoLocalCotrol)
    {
        // Retrieve the related HIPE values from the production register and assign to variable
        Sideable<string> stepTypes = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, VolumeControlGlobalUnit, "Type");
        Sideable<double> maxValuesHCPs = ValidateSettingsHelper.GetGeneralDoubleProdRegs(sessionData, VolumeControlGlobalUnit, MaxValueHcpProdRegName);
        Sideable<double> minValueHCPs = ValidateSettingsHelper.GetGeneralDoubleProdRegs(sessionData, VolumeControlGlobalUnit, MinValueHcpProdRegName);

        // A difference in step type, HCP minimum or HCP maximum triggers a full copy from the side
        // with local control to the other side.
        if (!stepTypes.Left.Equals(stepTypes.Right) ||
                !minValueHCPs.Left.Equals(minValueHCPs.Right) ||
                !maxValuesHCPs.Left.Equals(maxValuesHCPs.Right))
        {
            StrictSide Sideswithlocalcontrol = sideWithNoLocalCotrol.Flip();

            anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, sideWithNoLocalCotrol, VolumeControlGlobalUnit, "Type", stepTypes.Value(Sideswithlocalcontrol));

            anyChange |= ValidateSettingsHelper.SetGeneralDoubleProdRegs(sessionData, sideWithNoLocalCotrol, VolumeControlGlobalUnit, MinValueHcpProdRegName, minValueHCPs.Value(Sideswithlocalcontrol));

            anyChange |= ValidateSettingsHelper.SetGeneralDoubleProdRegs(sessionData, sideWithNoLocalCotrol, VolumeControlGlobalUnit, MaxValueHcpProdRegName, maxValuesHCPs.Value(Sideswithlocalcontrol));

            // The HCP limits are also written as Program1's local and global VC limits on the side
            // without local control, so all three ranges match.
            anyChange |= ValidateSettingsHelper.SetProgramDoubleProdRegs(sessionData, sideWithNoLocalCotrol, ProgramId.Program1, VolumeControlUnit, MinValueLocalProdRegName, minValueHCPs.Value(Sideswithlocalcontrol));

            anyChange |= ValidateSettingsHelper.SetProgramDoubleProdRegs(sessionData, sideWithNoLocalCotrol, ProgramId.Program1, VolumeControlUnit, MaxValueLocalProdRegName, maxValuesHCPs.Value(Sideswithlocalcontrol));

            anyChange |= ValidateSettingsHelper.SetProgramDoubleProdRegs(sessionData, sideWithNoLocalCotrol, ProgramId.Program1, VolumeControlUnit, MinValueGlobalProdRegName, minValueHCPs.Value(Sideswithlocalcontrol));

            anyChange |= ValidateSettingsHelper.SetProgramDoubleProdRegs(sessionData, sideWithNoLocalCotrol, ProgramId.Program1, VolumeControlUnit, MaxValueGlobalProdRegName, maxValuesHCPs.Value(Sideswithlocalcontrol));
        }

        return anyChange;
    }

    // Protocol specification v1_8 (TinnitusSignalGeneratorOn can be true while TinnitusSoundMask is false (status quo))
    private static bool HasTSGConflict(SessionData sessionData)
    {
        foreach (ProgramId program in UserPrograms.Keys)
        {
            Sideable<bool> onProdregValue = IsTinnitusEnabled(sessionData, program);

            if (onProdregValue.Left != onProdregValue.Right)
            {
                return true;
            }
        }
        return false;
    }

    private static bool SyncTinnitusVcEnable(SessionData sessionData, (Sideable<List<StringProdRegs>> first, string second) prodDefTinnitusVolumeControl, bool anyChange)
    {
        // "Program" means the tinnitus VC enable exists per program and the list is indexed by the
        // UserPrograms value (Program1 → 0 … Program4 → 3); otherwise only entry 0 is used as the
        // global setting.
        if (prodDefTinnitusVolumeControl.second == "Program")
        {
            foreach (ProgramId program in UserPrograms.Keys)
            {
                Sideable<bool> onProdregValue = IsTinnitusEnabled(sessionData, program);

                // Per-program syncing happens only where the signal generator is On on both sides;
                // programs with tinnitus on one side only are left as they are.
                if (onProdregValue.Left == true && onProdregValue.Right == true)
                {
                    foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
                    {
                        StringProdRegs tinnitusVCEnableSide = prodDefTinnitusVolumeControl.first.Value(side)[UserPrograms[program]];
                        StringProdRegs tinnitusVCEnableSideflip = prodDefTinnitusVolumeControl.first.Value(side.Flip())[UserPrograms[program]];
                        anyChange |= SyncProperties(tinnitusVCEnableSide, tinnitusVCEnableSideflip, ValidateLocalControls.Enable);
                    }
                }
            }
        }
        else
        {
            // Enforce Binaural TinnitusVolumeControl to "Enable" even if all programs has TinnitusVolumeControl set to be Disable.
            // Requirement: while it can be debated whether the IF should be able to turn this property off while all programs have it off 
            //                   (see FV logic) it will be enforced when the global property is used
            if (AnyProgramWithTinnitusOn(sessionData))
            {
                var tinnitusVCEnableSideLeft = prodDefTinnitusVolumeControl.first.Value(StrictSide.Left)[0];
                var tinnitusVCEnableSideRight = prodDefTinnitusVolumeControl.first.Value(StrictSide.Right)[0];
                anyChange |= SyncProperties(tinnitusVCEnableSideLeft, tinnitusVCEnableSideRight, ValidateLocalControls.Enable);
            }
        }

        return anyChange;
    }

    private static bool AnyProgramWithTinnitusOn(SessionData sessionData)
    {
        return sessionData.InstrumentSelection.HasBoth() &&
               (ValidateSettingsHelper.IsTinnitusOnInAnyProgram(sessionData, StrictSide.Left) &&
                ValidateSettingsHelper.IsTinnitusOnInAnyProgram(sessionData, StrictSide.Right));
    }

    private static Sideable<bool> IsTinnitusEnabled(SessionData sessionData, ProgramId program)
    {
        Sideable<bool> onProdregValue = new() { Left = false, Right = false };

        foreach (StrictSide selectedSide in sessionData.InstrumentSelection.StrictSides())
        {
            var prodregValue = ValidateSettingsHelper.GetProgramStringProdRegs(sessionData,
                selectedSide, program, "TinnitusSound", "SignalGeneratorOn");

            onProdregValue.Assign(selectedSide, prodregValue == "On");
        }
        return onProdregValue;
    }

    private static bool IsVolumeControlBlocked(SessionData sessionData)
    {
        return sessionData.InstrumentSelection.StrictSides().
            Any(side => ValidateSettingsHelper.IsTinnitusOnInAllPrograms(sessionData, side) &&
                        ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, side, "LocalControl", "LocalTinnitusVolumeControlEnable") == ValidateLocalControls.Enable);
    }

    private static bool SyncProperties(StringProdRegs propertyA, StringProdRegs propertyB, string testValue)
    {
        // If either side holds the test value, both are set to it and true is returned, even when
        // both already held it, so a call can report a change that did not alter anything.
        if (propertyA.Value == testValue || propertyB.Value == testValue)
        {
            propertyA.Value = testValue;
            propertyB.Value = testValue;
            return true;
        }
        return false;
    }

    private static bool HandleProgramSelection(SessionData sessionData, IQueryVariabilityModel queryVariabilityModel)
    {
        BinauralCapability binauralCapability = GetBinauralCapability(sessionData);
        bool anyChange = false;

        anyChange |= SetBinauralCoordination(sessionData, binauralCapability, "BinauralProgramSelection");

        Sideable<bool> sidegotprogramselectors = new() { Left = false, Right = false };

        // Check if the instruments have program selectors
        // and set them to be ignored instead if available
        foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
        {
            InstrumentSelectionData instrument = sessionData.InstrumentSelection.Value(side);
            // These control layouts count as program selectors; any other instrument gets local
            // program change disabled.
            if (instrument.InstrumentKey.HasSinglePushButtonOnly() ||
                instrument.InstrumentKey.HasDoublePushButton() ||
                instrument.InstrumentKey.HasSingleAndDoublePushButton() ||
                (instrument.InstrumentKey.HasWheelWithStopPoints() && instrument.InstrumentKey.HasSinglePushButton()) ||
                (instrument.InstrumentKey.HasControlWheelAndSinglePushButton()))
            {
                sidegotprogramselectors.Assign(side, true);                
            } 
            else 
            {
                anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, side, "LocalControl", "LocalProgramChangeEnable", "Disable");
            }
        }

        if (binauralCapability == BinauralCapability.WL)
        {
            bool setbinaural = false;

            if (!sidegotprogramselectors.Left && !sidegotprogramselectors.Right)
            {
                anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", "BinauralProgramSelection", ValidateLocalControls.Enable);

                setbinaural = true;
            }

            // Enforce Binaural ProgramSelection when all instruments has local control and Tinnitus VC is turned on:
            // Requement LR-9260
            else
            {
                var prodDefLocalProgramChangeEnable = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, 
                    "LocalControl", "LocalProgramChangeEnable");

                var tinnitusFunctionAvailable = new Sideable<bool>
                {
                    Left = queryVariabilityModel.GetVariants(sessionData.InstrumentSelection.Left.InstrumentKey.ToHearingDeviceConfiguration(), FvmTinnitus).Single() == FvmTinnitusAvailable,
                    Right = queryVariabilityModel.GetVariants(sessionData.InstrumentSelection.Right.InstrumentKey.ToHearingDeviceConfiguration(), FvmTinnitus).Single() == FvmTinnitusAvailable,
                };

                // Only the left side's tinnitus programs are checked here, on the assumption that
                // both sides share the tinnitus setup once availability matches.
                if (tinnitusFunctionAvailable.Left && tinnitusFunctionAvailable.Right &&
                    ValidateSettingsHelper.IsTinnitusOnInAnyProgram(sessionData, StrictSide.Left))
                {
                    var leftTinnitusVolumeControl = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, StrictSide.Left, "BinauralCoordination", "BinauralTinnitusVolumeControl");

                    var leftVolumeControl = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, StrictSide.Left, "BinauralCoordination", "BinauralVolumeControl");

                    if (prodDefLocalProgramChangeEnable.AsEnumerable().Any(ps => ps == ValidateLocalControls.Enable) 
                        && (leftTinnitusVolumeControl == ValidateLocalControls.Enable || leftVolumeControl == ValidateLocalControls.Enable))
                    {
                        anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", "BinauralProgramSelection", ValidateLocalControls.Enable);

                        setbinaural = true;
                    }


                    // Sync binaural programselection and tinnitus based on if both instruments have local progranselection
                    if (prodDefLocalProgramChangeEnable.AsEnumerable().All(ps => ps == "Disable"))
                    {
                        if (leftTinnitusVolumeControl == ValidateLocalControls.Enable || leftVolumeControl == ValidateLocalControls.Enable)
                        {
                            anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", "BinauralProgramSelection", ValidateLocalControls.Enable);

                            setbinaural = true;
                        }
                    }
                }


            }

            // When no rule above enabled binaural program selection, it is turned off again if it
            // reads Enable on the left but no side allows local program change.
            if (!setbinaural)
            {
                // If previous statement was not executed before and binaural ProgramSelection and tinnitus 
                // was set (False Positive), reset it to disabled.
                if (ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, "BinauralCoordination", "BinauralProgramSelection").Left == ValidateLocalControls.Enable)
                {
                    if (ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, 
                        "LocalControl", "LocalProgramChangeEnable").AsEnumerable().All(ps => ps == "Disable"))
                    {
                        anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", "BinauralProgramSelection", "Disable");
                    }

                }
            }

        }
        return anyChange;
    }

    private static bool HandleMuteControl(SessionData sessionData, IQueryVariabilityModel queryVariabilityModel)
    {
        BinauralCapability binauralCapability = GetBinauralCapability(sessionData);
        bool anyChange = false;

        anyChange |= SetBinauralCoordination(sessionData, binauralCapability, "BinauralMuteControl");

        // Sides start as having mute control and are cleared only where mute is disabled below.
        Sideable<bool> sidegotmuteselectors = new() { Left = true, Right = true };

        // Check if the instruments have mute control and set them to be ignored instead if not available
        foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
        {
            InstrumentSelectionData instrument = sessionData.InstrumentSelection.Value(side);

            // A single push button only instrument loses mute only on a non-wireless pair whose
            // FVM gives volume control priority; otherwise its mute setting is kept.
            if (instrument.InstrumentKey.HasSinglePushButtonOnly())
            {
                // Get the FVM value to know if the single button is to be used for mute or volume control
                if (binauralCapability == BinauralCapability.NonWL && queryVariabilityModel.GetVariant(
                        instrument.InstrumentKey.ToHearingDeviceConfiguration(), "FVM.SinglePushbuttonPriority")
                    == "FVM.SinglePushbuttonPriority.VolumeControlPriority")
                {
                    anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, side, "LocalControl", "LocalMuteEnable", "Disable");

                    sidegotmuteselectors.Assign(side, false);
                }
            } 
            else if (!instrument.InstrumentKey.HasDoublePushButton() && 
                     !instrument.InstrumentKey.HasSingleAndDoublePushButton() &&
                     !instrument.InstrumentKey.HasControlWheelAndSinglePushButton() &&
                     !instrument.InstrumentKey.HasControlWheelWithStopPointsAndSinglePushButton())
            {
                anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, side, "LocalControl", "LocalMuteEnable", "Disable");

                sidegotmuteselectors.Assign(side, false);
            }
        }

        if (binauralCapability == BinauralCapability.WL)
        {
            // With no mute control on either side, binaural mute is enabled; otherwise it is
            // disabled only if it is on and every side's local mute is Disable.
            if (!sidegotmuteselectors.Left && !sidegotmuteselectors.Right)
            {
                anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", "BinauralMuteControl", ValidateLocalControls.Enable);
            }
            // This if statement was introduced to support FS feature "CR_SD_1076 - GUI - Mute when Pressing Reset"
            // The effect is that the FFMC implementation will behave like the "old" FFMC for the instruments where FS does
            // not present the FFMC options in the GUI.
            // Requirement (5.6.3 Mute when pressing Reset key):
            // "When pressing the mute (reset) keys when using an instrument that has single and double push buttons, set differing
            // mute time based on selected keystroke."
            // As this requirement is only related to instruments with single and double push buttons (not change an instrument with
            // other onboard controls), the SetGeneralStringProdRegs that is not within the if statement has (together with the else-if)
            // been added to support this.
            else if (ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, StrictSide.Left, "BinauralCoordination", "BinauralMuteControl") == ValidateLocalControls.Enable)
            {
                if (ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, "LocalControl", "LocalMuteEnable").AsEnumerable().All(mute => mute == "Disable"))
                {
                    anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", "BinauralMuteControl", "Disable");
                }
            }
        }

        return anyChange;
    }

    private static bool HandleCallControl(SessionData sessionData, IQueryVariabilityModel queryVariabilityModel)
    {
        bool anyChange = false;
        var strictSides = sessionData.InstrumentSelection.StrictSides().ToArray();

        if (strictSides.Length != 2)
        {
            return false;
        }

        (string callControl, string callType, string indicatorName) = ("LocalControl", "LocalCallControlEnable", null);

        (string callControl, string callType, string indicatorName)[] callControls =
        [
            (callControl, callType, indicatorName),
            ("Indicator", "AnswerCallControl", "FVM.IndicatorTones.AnswerCall"),
            ("Indicator", "RejectOrEndCallControl", "FVM.IndicatorTones.RejectOrEndCall")
        ];

        // The local call-control row is checked first; any side whose setting cannot be read or
        // whose instrument lacks local call control ends the whole method with false, so later
        // indicator rows are never reached and changes already made in this call are not reported.
        foreach (var control in callControls)
        {
            var (control1, control2, indicatorToneName) = control;
            string? sideSettingPreviousValue = null;

            foreach (var side in strictSides)
            {
                string? sideSettingValue = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, side, control1, control2);

                if (sideSettingValue == null)
                {
                    // Could not find the property values
                    return false;
                }

                if (!IsLocalCallControlPossible(sessionData.InstrumentSelection.Value(side).InstrumentKey, queryVariabilityModel))
                {
                    // If no local control is possible, no changes to the prod-reg values are possible (and needed).
                    // return early.
                    return false;
                }

                // The first side only records its value; a write happens only when the second side
                // differs from it, so matching pairs are left untouched even if they disagree with
                // the prescription.
                if (sideSettingPreviousValue == null)
                {
                    sideSettingPreviousValue = sideSettingValue;
                }
                else if (sideSettingPreviousValue != sideSettingValue)
                {
                    bool isChild = IsChild(sessionData);

                    //Prescribe/Proscribe indicatorTone.
                    Sideable<bool> indicatorPrescriptions = new();
                    if (control1 == "LocalControl")
                    {
                         // Adults (not under 18 years) get local call control enabled on both
                         // sides; children get it disabled on both.
                         bool flagSettings = !isChild;
                        indicatorPrescriptions.Assign(StrictSide.Left,flagSettings);
                        indicatorPrescriptions.Assign(StrictSide.Right, flagSettings);
                    }
                    else
                    {
                        // The prescription is computed from the second side's indicator-tone
                        // variants but applied to both sides, so a tone missing on that side
                        // disables it on both.
                        indicatorPrescriptions = PrescribeIndicators(sessionData, queryVariabilityModel, side, isChild, indicatorToneName);
                   }

                    string sideflipsetting = indicatorPrescriptions.Value(side.Flip()) ? ValidateLocalControls.Enable : "Disable";
                    string sidesetting = indicatorPrescriptions.Value(side) ? ValidateLocalControls.Enable : "Disable";
                    anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, side, control1, control2, sidesetting);
                    anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, side.Flip(), control1, control2, sideflipsetting);
                }
            }
        }

        return anyChange;
    }

    private static Sideable<bool> PrescribeIndicators(SessionData sessionData, IQueryVariabilityModel queryVariabilityModel, StrictSide secondSide, bool isChild, string? indicatorToneName)
    {
        bool AvailableInSecondSide = queryVariabilityModel.GetVariants(sessionData.InstrumentSelection.Value(secondSide).InstrumentKey.ToHearingDeviceConfiguration(), "FVM.IndicatorTones").Contains(indicatorToneName);

        var flagPrescription = !isChild && AvailableInSecondSide; 

        return new Sideable<bool> { Left = flagPrescription, Right = flagPrescription };
    }

    private static bool IsChild(SessionData sessionData)
    {
        // Age is held in months, so 18 * 12 = 216 months; a missing client or patient record
        // counts as not a child.
        return sessionData?.ClientData?.ClinicalPatient is { } clinicalPatient && clinicalPatient.AgeInMonths < 18 * 12;
    }


    private static bool HandleControlDirection(SessionData sessionData)
    {
        bool anyChange = false;

        // Instruments without a single push button keep NotAvailable; those with one default to
        // Up.
        var sideflip = new Sideable<string>() { Left = "NotAvailable", Right = "NotAvailable" };

        // Default the propreg to the instrument that can support ControlDirection
        foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
        {
            InstrumentSelectionData instrument = sessionData.InstrumentSelection.Value(side);
            if (instrument.InstrumentKey.HasSinglePushButton())
            {
                sideflip.Assign(side, "Up");
            }
        }

        // When binaural mode is ON and both instruments are SPB, Control Direction should only take effect when:
        // Local Volume Control is ON    or 
        // Binaural Program Selection is ON and Tinnitus Volume Control is ON 
        if (GetBinauralCapability(sessionData) == BinauralCapability.WL && sessionData.InstrumentSelection.HasBoth())
        {
            if (sessionData.InstrumentSelection.AsEnumerable().All(i => i.InstrumentKey.HasSinglePushButtonOnly()))
            {
                bool isVCEnabled = IsVCEnabled(sessionData);

                var binauralProgramSelection = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, StrictSide.Left, "BinauralCoordination", "BinauralProgramSelection");
                var binauralTinnitusVolumeControl = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, StrictSide.Left, "BinauralCoordination", "BinauralTinnitusVolumeControl");
                bool isAnyTinnitusOn = ValidateSettingsHelper.IsTinnitusOnInAnyProgram(sessionData, StrictSide.Left);

                if (isVCEnabled || (binauralProgramSelection == ValidateLocalControls.Enable) || (isAnyTinnitusOn && (binauralTinnitusVolumeControl == ValidateLocalControls.Enable)))
                {
                    sideflip.Left = "Down";
                }
            }
        }

        foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
        {
            anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, side, "LocalControl", "ControlDirection", sideflip.Value(side));
        }

        return anyChange;
    }

    [Requirement("CR_SD_954")]
    private static bool IsVCEnabled(SessionData sessionData)
    {
        // VC counts as enabled only when binaural VC reads Enable on the left and local VC is
        // Enable on both sides.
        string? binauralVolumeControl = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, StrictSide.Left, "BinauralCoordination", "BinauralVolumeControl");
        string? leftVolumeControl = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, StrictSide.Left, "LocalControl", "LocalVolumeControlEnable");
        string? rightVolumeControl = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, StrictSide.Right, "LocalControl", "LocalVolumeControlEnable");
        return (binauralVolumeControl == ValidateLocalControls.Enable) && (leftVolumeControl == ValidateLocalControls.Enable) && (rightVolumeControl == ValidateLocalControls.Enable);
    }

    private static bool SetBinauralCoordination(SessionData sessionData, BinauralCapability binauralCapability, string binauralControl, 
        string preferredState = Enable)
    {
        bool anyChange = false;

        switch (binauralCapability)
        {
            case BinauralCapability.NonWL:
                anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", binauralControl, "Disable");
                break;
            case BinauralCapability.WL:
                Sideable<string> prodReg = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, "BinauralCoordination", binauralControl);
                // For a wireless pair, an existing matching value is kept; only a mismatch is
                // overwritten with the preferred state.
                if (prodReg.Left != prodReg.Right)
                {
                    anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", binauralControl, preferredState);
                }
                break;
            case BinauralCapability.WLwithMasterDisabled:
                anyChange |= ValidateSettingsHelper.SetGeneralStringProdRegs(sessionData, "BinauralCoordination", binauralControl, "Disable");
                break;
        }

        return anyChange;
    }
    
    /// <summary>
    /// Determines if LocalControl is possible for an instrument configuration
    /// </summary>
    /// <param name="instrumentId"> the instrumentKey (body, model, connectivity)</param>
    /// <param name="queryVariabilityModel">IQueryVariabilityModel to get the FVM setting</param>
    /// <returns>true if LocalControl is possible, false otherwise</returns>
    private static bool IsLocalCallControlPossible(HipcConfiguration instrumentId, IQueryVariabilityModel queryVariabilityModel)
    {
        // One buton must be present
        // NB! Debugging the settings it is clear that single button instruments are considered have two buttons.
        // Control wheels seem to have been included as a separate button.

        bool oneButtonPresent = (instrumentId.PushButton() != "HIPC.PushButton.None");
        bool wirelessPresent = (instrumentId.WirelessRF() != "HIPC.WirelessRF.No");

        // Local call control needs a push button, wireless RF and the two-way audio streaming FVM
        // variant; missing any one of them returns false.
        if (!(oneButtonPresent && wirelessPresent))
        {
            return false;
        }

        string FvmTwoWayAudioStreamingAvailable = queryVariabilityModel.GetVariant(instrumentId.ToHearingDeviceConfiguration(), "FVM.TwoWayAudioStreaming");
        return FvmTwoWayAudioStreamingAvailable == "FVM.TwoWayAudioStreaming.Available";
    }
    private static bool IsVCLimitAdjustable(HipcConfiguration instrumentId, IQueryVariabilityModel queryVariabilityModel)
    {
        string fvmReserveGainAvailable = queryVariabilityModel.GetVariant(instrumentId.ToHearingDeviceConfiguration(), "FVM.ReserveGain");

        return fvmReserveGainAvailable == "FVM.ReserveGain.AdjustableLimit";
    }

    internal static BinauralCapability GetBinauralCapability(SessionData sessionData)
    {
        if (!sessionData.InstrumentSelection.HasBoth())
        {
            // If there are not two instruments selected then we turn binaural off
            return BinauralCapability.NonWL;
        }

        // Both instruments must have NearLink to be wireless; binaural is WL only if the master
        // control is Enable on both sides, otherwise WLwithMasterDisabled.
        if (!sessionData.InstrumentSelection.AsEnumerable().All(i => i.InstrumentKey.HasNearLink()))
        {
            return BinauralCapability.NonWL;
        }

        Sideable<string> binauralMasterControl = ValidateSettingsHelper.GetGeneralStringProdRegs(sessionData, "BinauralCoordination", "BinauralMasterControl");

        if (binauralMasterControl.Left == ValidateLocalControls.Enable && binauralMasterControl.Right == ValidateLocalControls.Enable)
        {
            return BinauralCapability.WL;
        }

        return BinauralCapability.WLwithMasterDisabled;
    }
}

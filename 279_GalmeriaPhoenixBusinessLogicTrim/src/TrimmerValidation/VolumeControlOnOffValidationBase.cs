/*
 * After a volume-control on/off change on a two-sided fitting, brings the local and binaural
 * volume-control registers into line and returns the trimmers affected. ValidateLocalVC may write
 * the action's value to each side's LocalVolumeControlEnable. ValidateBinauralVC then reads those
 * values to choose a BinauralVolumeControl value, so it must run second. When it chooses one, it
 * also reruns the binaural program-switch and control-direction helpers. DisableTrimmers forces
 * the local control off and revalidates the binaural program control.
 */
using System.Globalization;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

/// <summary>
/// Base class for validation for volume control on/off.
/// Handles the binaural + local volume control requirements.
/// </summary>
abstract class VolumeControlOnOffValidationBase: ITrimmersValidation, ILoggable
{
    readonly ControlDirectionValidationHelper controlDirectionValidationHelper;
        
    readonly BinauralProgramSwitchOnOffValidationHelper binauralProgramSwitchOnOffValidationHelper;

    public ILogging Logging { get; private set; }
        
    public virtual string Name => "VolumeControlOnOffValidationBase";

    public VolumeControlOnOffValidationBase(ControlDirectionValidationHelper controlDirectionValidationHelper,
        BinauralProgramSwitchOnOffValidationHelper binauralProgramSwitchOnOffValidationHelper,
        ILogging logging)
    {
        Logging = logging;
        this.controlDirectionValidationHelper = controlDirectionValidationHelper;
        this.binauralProgramSwitchOnOffValidationHelper = binauralProgramSwitchOnOffValidationHelper;
    }

    /// <summary>
    /// Validates the control direction and switch control setting.
    /// </summary>
    public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
    {
        try
        {
            // With a single side selected, no register is touched and the result is empty.
            if (arguments.InstrumentSelectionData.HasBoth())
            {
                var HWConstraints = LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelectionData, arguments.ProdRegs);
                // The action's Value is the new setting that ValidateLocalVC may copy to both
                // local registers.
                TrimmerAction trimmerAction = (TrimmerAction)arguments.ChangeAction;
                List<TrimmerLocator> trimmersToAdd = new List<TrimmerLocator>();
                trimmersToAdd.AddRange(ValidateLocalVC(arguments, HWConstraints, trimmerAction));
                trimmersToAdd.AddRange(ValidateBinauralVC(arguments, HWConstraints));
                return trimmersToAdd.Distinct();
            }
        }
        catch (Exception ex) when (ex is InvalidOperationException || ex is NullReferenceException)
        {
            // Only these two exception types are caught. They are logged under Name, and an empty
            // sequence is returned; registers already written are not restored.
            this.Log().Error(String.Format(CultureInfo.InvariantCulture, "Can't do {0} validation.", Name), ex);
        }
        return Array.Empty<TrimmerLocator>();
    }

    private IEnumerable<TrimmerLocator> ValidateLocalVC(TrimmerValidateArguments arguments, BinauralHardwareConstraint HWConstraints, TrimmerAction trimmerAction)
    {
        List<TrimmerLocator> trimmersToAdd = new List<TrimmerLocator>();
        if (BothHIsHaveSameLocalControls(arguments.InstrumentSelectionData))
        {
            // && binds tighter than ||. Writing happens when the action qualifies, or when the
            // first instrument has only a single push button and there is no hardware constraint.
            // Example: "Disable" on a single-push-button pair with constraint None sets both sides
            // to "Disable"; with any other constraint nothing is written.
            if(ShouldAutoEnableBothSidesForDoublePushButtons(trimmerAction) || arguments.InstrumentSelectionData.AsEnumerable().First().InstrumentKey.HasSinglePushButtonOnly() && HWConstraints == BinauralHardwareConstraint.None)
            {
                trimmersToAdd.AddRange(SetLocalVC(arguments, trimmerAction.Value));
            }
        }
        return trimmersToAdd.Distinct();
    }

    /// <summary>
    /// By default only an "Enable" action syncs both sides whatever the controls; subclasses can
    /// override this.
    /// </summary>
    protected virtual bool ShouldAutoEnableBothSidesForDoublePushButtons(TrimmerAction trimmerAction)
    {
        return trimmerAction.Value == "Enable";
    }

    /// <summary>
    /// Differing wheel or push-button values on the two sides skip the local sync entirely.
    /// </summary>
    private bool BothHIsHaveSameLocalControls(Sideable<InstrumentSelectionData> selection)
    {
        return selection.Left.InstrumentKey.ControlWheel() == selection.Right.InstrumentKey.ControlWheel()
               && selection.Left.InstrumentKey.PushButton() == selection.Right.InstrumentKey.PushButton();
    }

    private IEnumerable<TrimmerLocator> SetLocalVC(TrimmerValidateArguments arguments, string newLocalVCValue)
    {
        List<TrimmerLocator> trimmersToAdd = new List<TrimmerLocator>();
        // Only legalized LocalVolumeControlEnable registers are written. One already holding the
        // target value adds no locator.
        foreach (var locator in arguments.ProdRegsToLegalize.Where(item => item.Name.Equals("LocalVolumeControlEnable")))
        {
            var prod = ProdRegsUtil.Find(arguments.ProdRegs, locator) as StringProdRegs;
            if(prod.Value != newLocalVCValue)
            {
                prod.Value = newLocalVCValue;
                // A side is reported only if TrimmersToValidate holds its LocalControl
                // VolumeControlOnOff trimmer.
                var trimmerLocator = arguments.TrimmersToValidate.FirstOrDefault(t => t.Side == locator.Side && t.Name == "VolumeControlOnOff" && t.Unit == "LocalControl");
                if (trimmerLocator != null)
                {
                    trimmersToAdd.Add(trimmerLocator);
                }                    
            }
        }
        return trimmersToAdd.Distinct();
    }

    private IEnumerable<TrimmerLocator> ValidateBinauralVC(TrimmerValidateArguments arguments, BinauralHardwareConstraint HWConstraints)
    {
        List<TrimmerLocator> trimmersToAdd = new List<TrimmerLocator>();
        var binauralVCLocators = arguments.ProdRegsToLegalize.Where(item => item.Name.Equals("LocalVolumeControlEnable")).ToArray();
        // Under any hardware constraint the binaural register is left alone and nothing is
        // returned, not even the binaural trimmer.
        if (HWConstraints==BinauralHardwareConstraint.None)
        {
            string newBinauralVCValue = null;
            var localVolumeControlValue = new Sideable<string>()
            {
                Left = GetLocalVC(arguments, binauralVCLocators.FirstOrDefault(item => item.Side == StrictSide.Left)),
                Right = GetLocalVC(arguments, binauralVCLocators.FirstOrDefault(item => item.Side == StrictSide.Right))
            };

            var instruments = arguments.InstrumentSelectionData;
            // If any side with a stop-point wheel has its local control enabled, binaural control
            // is disabled.
            if (instruments.StrictSides().Where(s => instruments.Value(s).InstrumentKey.HasWheelWithStopPoints()).Any(side => localVolumeControlValue.Value(side) == LocalControlConfiguration.EnableOption))
            {
                newBinauralVCValue = LocalControlConfiguration.DisableOption;
            }
            else
            {
                // If every instrument has a single push button only, equal local values enable
                // binaural control; otherwise only both disabled does. Example: left Enable and
                // right Disable leave the value null, so nothing is written.
                string localvcLeft = localVolumeControlValue.Value(StrictSide.Left);
                string localvcRight = localVolumeControlValue.Value(StrictSide.Right);

                if (instruments.AsEnumerable().All(i => i.InstrumentKey.HasSinglePushButtonOnly()))
                {
                    if (localvcLeft == localvcRight)
                    {
                        newBinauralVCValue = LocalControlConfiguration.EnableOption;
                    } 
                }
                else if (localvcLeft == localvcRight && localvcLeft == LocalControlConfiguration.DisableOption)
                {
                    newBinauralVCValue = LocalControlConfiguration.EnableOption;
                }
            }

            trimmersToAdd.AddRange(ValidateBinauralVC(arguments, newBinauralVCValue));
        }

        return trimmersToAdd.Distinct();
    }

    private string GetLocalVC(TrimmerValidateArguments arguments, HiProdRegsLocator locator)
    {
        // A side with no legalized locator counts as disabled.
        if (locator == null)
        {
            return LocalControlConfiguration.DisableOption;
        }
        return (ProdRegsUtil.Find(arguments.ProdRegs, locator) as StringProdRegs).Value;
    }

    private IEnumerable<TrimmerLocator> ValidateBinauralVC(TrimmerValidateArguments arguments, string newBinauralVCValue)
    {
        // The binaural on/off trimmer is reported whenever this runs, even if no value was chosen.
        List<TrimmerLocator> trimmersToAdd = new List<TrimmerLocator>()
        {
            new(SystemPart.HearingInstrument, null, null, "Binaural", "BinauralVolumeControlOnOff")
        };
            
        if (newBinauralVCValue != null)
        {
            foreach (var binauralLocator in arguments.ProdRegsToLegalize.Where(item => item.Name.Equals("BinauralVolumeControl")))
            {
                var prod = ProdRegsUtil.Find(arguments.ProdRegs, binauralLocator) as StringProdRegs;
                if (prod.Value != newBinauralVCValue)
                {
                    prod.Value = newBinauralVCValue;
                }
            }
        
            // These helpers run after the binaural register is written, so they see the new value.
            trimmersToAdd.AddRange(binauralProgramSwitchOnOffValidationHelper.ValidateBinauralProgramControl(arguments));
            trimmersToAdd.AddRange(controlDirectionValidationHelper.ControlDirectionValidation(arguments, "LocalVolumeControlEnable"));
        }
        return trimmersToAdd.Distinct();
    }

    /// <summary>
    /// DisableTrimmers. disable LocalVolumeControlEnable in ProdReg and revalidate the binaural program control
    /// </summary>
    public IEnumerable<TrimmerLocator> DisableTrimmers(TrimmerValidateArguments arguments)
    {
        List<TrimmerLocator> trimmersToAdd = new();
        const string newLocalVCValue = LocalControlConfiguration.DisableOption;
        // Every legalized local register is set to disabled, whatever the sides or hardware
        // constraints, and this path has no exception handling.
        trimmersToAdd.AddRange(SetLocalVC(arguments, newLocalVCValue));

        trimmersToAdd.AddRange(binauralProgramSwitchOnOffValidationHelper.ValidateBinauralProgramControl(arguments));
        return trimmersToAdd.Distinct();
    }
}

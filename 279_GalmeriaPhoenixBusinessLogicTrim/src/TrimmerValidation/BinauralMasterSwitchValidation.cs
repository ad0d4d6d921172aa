/*
 * Reacts to a change of the binaural broadband on/off trimmer by bringing related local-control
 * registers in line. Any other change gets an empty result. The new value is copied to binaural
 * compression coordination. A disable also turns off the other binaural controls and, on
 * single-push-button sides, the local volume control. Any other value may turn binaural volume
 * control back on, depending on hardware constraints and instrument keys. All adjustments are
 * written straight into the string registers held by the arguments, after which control-direction
 * validation runs and its locators are returned.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// Validates the Master switch checking both binaural and both programmes need to be enabled toether or disabled together.
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class BinauralMasterSwitchValidation : ITrimmersValidation, ILoggable
    {
        /// <summary>
        /// Set only from the optional constructor import, so it may be null.
        /// </summary>
        public ILogging? Logging { get; private set; }

        /// <summary>
        /// Created here rather than imported; it runs only after the register adjustments below, so
        /// it sees their new values.
        /// </summary>
        private readonly ITrimmersValidation controlDirectionValidation = new ControlDirectionValidation();

        [ImportingConstructor]
        public BinauralMasterSwitchValidation([Instance(IsOptional = true)] ILogging<BinauralMasterSwitchValidation>? logging = null)
        {
            Logging = logging;
        }

        public string Name
        {
            get { return nameof(BinauralMasterSwitchValidation); }
        }

        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            var changeAction = arguments.ChangeAction as TrimmerAction;
            // The change action must be a TrimmerAction; anything else, including null, is
            // rejected with ArgumentException before any register is touched.
            if (changeAction == null)
            {
                throw new ArgumentException("Given parameter does not have a valid TrimmerAction", nameof(arguments));
            }

            // Every string register is gathered once, and each SetStringProdRegs call filters this
            // array by name, so all registers of that name, on both sides, are set together.
            StringProdRegs[] stringProdRegs = arguments.ProdRegs.ProdRegs().OfType<StringProdRegs>().ToArray();

            // Any other trimmer yields no locators and changes nothing.
            if (changeAction.Locator.Name == nameof(LocalControl.BinauralBroadbandOnOff))
            {               
                SetStringProdRegs(stringProdRegs, nameof(LocalControl.BinauralCompressionCoordination), changeAction.Value);
                
                if (changeAction.Value.Equals(LocalControlButtonActivityValues.Disable))
                {
                    SetStringProdRegs(stringProdRegs, nameof(LocalControl.BinauralVolumeControl), LocalControlButtonActivityValues.Disable);
                    SetStringProdRegs(stringProdRegs, nameof(LocalControl.BinauralTinnitusVolumeControl), LocalControlButtonActivityValues.Disable);
                    SetStringProdRegs(stringProdRegs, nameof(LocalControl.BinauralProgramSelection), LocalControlButtonActivityValues.Disable);
                    SetStringProdRegs(stringProdRegs, nameof(LocalControl.BinauralMuteControl), LocalControlButtonActivityValues.Disable);

                    // Only sides whose instrument key has a single push button also lose local
                    // volume control; other sides keep their current setting.
                    foreach (var strictSide in arguments.InstrumentSelectionData.StrictSides())
                    {
                        if (arguments.InstrumentSelectionData.Value(strictSide).InstrumentKey.HasSinglePushButtonOnly())
                        {
                            ((StringProdRegs)ProdRegsUtil.Find(arguments.ProdRegs, strictSide, nameof(LocalControl), nameof(LocalControlVolumeControl.LocalVolumeControlEnable))).Value = LocalControlButtonActivityValues.Disable;
                        }
                    }
                }
                else
                {
                    // Binaural volume control can be re-enabled only when the binaural hardware
                    // constraints are Inactive; otherwise enabling the switch leaves it as it is.
                    if ((LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelectionData, arguments.ProdRegs) == LocalControlHardwareConstraints.Inactive))
                    {
                        // First case: local volume control is not visible on either side, or every
                        // instrument has only a single push button.
                        if (VolumeControlHelper.LocalVcNotVisibleBothSides(arguments.InstrumentSelectionData) || arguments.InstrumentSelectionData.AsEnumerable().All(inst => inst.InstrumentKey.HasSinglePushButtonOnly()))
                        {
                            SetStringProdRegs(stringProdRegs, nameof(LocalControl.BinauralVolumeControl), LocalControlButtonActivityValues.Enable);
                        }
                        // Checks for wheel instrument key's enabled value
                        else if (!(arguments.InstrumentSelectionData.AsEnumerable().Any(inst => inst.InstrumentKey.HasWheelWithStopPoints()))
                             && VolumeControlHelper.LocalVCOffBothSides(arguments.ProdRegs.HIProdRegs))
                        {
                            SetStringProdRegs(stringProdRegs, nameof(LocalControl.BinauralVolumeControl), LocalControlButtonActivityValues.Enable);
                        }
                    }
                }
                // Only the broadband trimmer path reaches control-direction validation.
                return controlDirectionValidation.ValidateTrimmers(arguments);
            }

            return Array.Empty<TrimmerLocator>();
        }

        /// <summary>
        /// Assigns the value to every element whose Name equals the given name with an exact,
        /// case-sensitive comparison; when nothing matches, nothing changes.
        /// </summary>
        private static void SetStringProdRegs(IEnumerable<StringProdRegs> prodRegs, string name, string value)
        {
            prodRegs.Where(item => item.Name.Equals(name))
                    .ForEach(s => s.Value = value);
        }
    }
}

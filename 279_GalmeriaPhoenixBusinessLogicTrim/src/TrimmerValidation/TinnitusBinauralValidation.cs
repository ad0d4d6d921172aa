/*
 * Validates tinnitus-related trimmers when both instruments are selected, reacting to the Disable
 * or Enable value of the incoming trimmer action. Disable returns the VolumeControlRange trimmers
 * plus the upper VC limit results when the volume control values validate, and nothing otherwise.
 * Enable may switch on local tinnitus volume control per side and may disable the volume control
 * trimmers when the signal generator is on. It also forces binaural program selection on when
 * local program change is enabled and adds control direction results. Enable and any other value
 * finish with the upper VC limit validation, with duplicate locators removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation.Tinnitus;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// Tinnitus validation in case of binaural
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    [Export(typeof(TinnitusBinauralValidation), IsSingleton = true)]
    internal class TinnitusBinauralValidation : ITrimmersValidation, ILoggable
    {
        private readonly TinnitusUpperVcLimitValidation vcValidation;

        private readonly VolumeControlOnOffValidation volumeControlOnOffValidation;
        private readonly ITinnitusLocalVolumeControlHelperFactory tinnitusLocalVolumeControlHelperFactory;
        /// <summary>
        /// Created here instead of being imported, so each instance of this validation owns its
        /// helper.
        /// </summary>
        private readonly ControlDirectionValidationHelper controlDirectionValidationHelper = new ControlDirectionValidationHelper();

        [ImportingConstructor]
        public TinnitusBinauralValidation(TinnitusUpperVcLimitValidation vcValidation, VolumeControlOnOffValidation volumeControlOnOffValidation, ITinnitusLocalVolumeControlHelperFactory factory, [Instance(IsOptional = true)] ILogging<TinnitusBinauralValidation> logging = null)
        {
            this.Logging = logging;
            this.vcValidation = vcValidation;
            this.volumeControlOnOffValidation = volumeControlOnOffValidation;
            this.tinnitusLocalVolumeControlHelperFactory = factory;
        }

        public ILogging Logging
        {
            get;
            private set;
        }

        public string Name
        {
            get
            {
                return "TinnitusBinauralValidation";
            }
        }

        /// <inheritdoc/>
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            List<TrimmerLocator> disableTrimmers = new List<TrimmerLocator>();
            IEnumerable<TrimmerLocator> volumeControlTrimmers = null;
            // The helper is created before the both-sides check, so it is built even when the
            // method returns early.
            var tinnitusLocalVolumeControlHelper = this.tinnitusLocalVolumeControlHelperFactory.Create(arguments);

            // With fewer than two instruments there is nothing binaural to check, so the result is
            // an empty list.
            if (!arguments.InstrumentSelectionData.HasBoth())
            {
                return disableTrimmers;
            }

            // This is a direct cast, so a change action that is not a TrimmerAction throws
            // InvalidCastException here.
            TrimmerAction action = (TrimmerAction)arguments.ChangeAction;
            if (action.Value.Equals("Disable"))
            {
                if (TrimmerValidateArgumentsHelperMethods.ValidateVolumeControlValues(arguments))
                {
                    return arguments.TrimmersToValidate
                        .Where(t => t.Name.Equals("VolumeControlRange"))
                        .Concat(vcValidation.ValidateTrimmers(arguments));
                }

                return Array.Empty<TrimmerLocator>();
            }
            else if (action.Value.Equals("Enable"))
            {
                // This list is written back to arguments.TrimmersToValidate after the control
                // direction step. The final upper VC limit validation therefore sees it rather
                // than the list the intermediate steps used.
                TrimmerLocator[] currentTrimmersToValidate = TinnitusValidationHelper.RemoveLocators(arguments, "MaxWearingTimeMaxVC");
                bool enableLeft = tinnitusLocalVolumeControlHelper.IsTinnitusLocalVolumeControlEnabled(arguments, StrictSide.Left);
                bool enableRight = tinnitusLocalVolumeControlHelper.IsTinnitusLocalVolumeControlEnabled(arguments, StrictSide.Right);

                // The following steps run only when at least one side lacks local tinnitus volume
                // control.
                if (!enableLeft || !enableRight)
                {
                    // Local state is changed only if every selected instrument has local control.
                    // For each side where the state actually changes, that side's
                    // TinnitusVolumeControlOnOff trimmer is reported, and First throws if that
                    // trimmer is absent.
                    if (arguments.InstrumentSelectionData.AsEnumerable().All(i => i.InstrumentKey.HasLocalControl()))
                    {
                        foreach (StrictSide side in arguments.ProdRegs.HIProdRegs.StrictSides())
                        {
                            if (tinnitusLocalVolumeControlHelper.SetTinnitusLocalVolumeControlState(arguments, side, action.Value))
                            {
                                TrimmerLocator onOffLocator = arguments.TrimmersToValidate.First(item => item.Side == side && item.Name == "TinnitusVolumeControlOnOff");
                                disableTrimmers.Add(onOffLocator);
                            }
                        }
                    }

                    // Only the Left side's programs are checked for the signal generator.
                    if (SignalGeneratorOnAllPrograms(arguments.ProdRegs.HIProdRegs.Left.ProgramUnits))
                    {
                        foreach (StrictSide side in arguments.InstrumentSelectionData.StrictSides())
                        {
                            // A missing locator is skipped. The break makes DisableTrimmers run at
                            // most once, on the first side whose local volume control is "Enable".
                            HiProdRegsLocator monoControlLocator = arguments.ProdRegsToLegalize.FirstOrDefault(p => p.Name == "LocalVolumeControlEnable" && p.Unit == "LocalControl" && p.Side == side);
                            if (monoControlLocator != null && (ProdRegsUtil.Find(arguments.ProdRegs, monoControlLocator) as StringProdRegs).Value == "Enable")
                            {
                                volumeControlTrimmers = this.volumeControlOnOffValidation.DisableTrimmers(arguments);
                                break;
                            }
                        }
                    }
                }

                // Validate binaural or monaural program change
                if (GetStringProdRegs(arguments, "LocalProgramChangeEnable").Any(p => p.Value == "Enable"))
                {
                    // Every BinauralProgramSelection register not already "Enable" is set to
                    // "Enable" in place. The BinauralProgramChangeOnOff trimmer is reported only
                    // if at least one register changed.
                    IEnumerable<StringProdRegs> binauralProgramSelections = GetStringProdRegs(arguments, "BinauralProgramSelection");
                    bool changed = false;
                    foreach (StringProdRegs p in binauralProgramSelections)
                    {
                        if (p.Value != "Enable")
                        {
                            changed = true;
                            p.Value = "Enable";
                        }
                    }

                    if (changed)
                    {
                        TrimmerLocator binauralOnOffLocator = arguments.TrimmersToValidate.First(item => item.Name == "BinauralProgramChangeOnOff");
                        disableTrimmers.Add(binauralOnOffLocator);
                    }
                }

                // Validate control direction
                disableTrimmers.AddRange(this.controlDirectionValidationHelper.ControlDirectionValidation(arguments));

                arguments.TrimmersToValidate = currentTrimmersToValidate;

                if (volumeControlTrimmers != null)
                {
                    disableTrimmers.AddRange(volumeControlTrimmers);
                }
            }

            // Distinct uses TrimmerLocator equality to drop locators that several steps reported.
            disableTrimmers.AddRange(this.vcValidation.ValidateTrimmers(arguments));
            return disableTrimmers.Distinct();
        }

        private static bool SignalGeneratorOnAllPrograms(ProgramProdRegs[] programUnits)
        {
            // Only programs with ids from 0 up to D count. The method returns false at the first
            // one whose SignalGeneratorOn is "Off", and true otherwise, including when no program
            // qualifies.
            foreach (ProgramProdRegs prog in programUnits.Where(p => (int)p.ProgramId <= (int)ProgramId.D && (int)p.ProgramId >= 0))
            {
                StringProdRegs signalGeneratorReg = prog.GetProgramProdRegsUnit("TinnitusSound").GetStringProdRegs("SignalGeneratorOn");
                if (signalGeneratorReg.Value == "Off")
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Each locator to legalize with the given name is resolved to its register; OfType drops
        /// results that are null or not string registers.
        /// </summary>
        private static IEnumerable<StringProdRegs> GetStringProdRegs(TrimmerValidateArguments arguments, string name)
        {
            return arguments.ProdRegsToLegalize.Where(p => p.Name == name)
                .Select(locator => ProdRegsUtil.Find(arguments.ProdRegs, locator))
                .OfType<StringProdRegs>();
        }
    }
}

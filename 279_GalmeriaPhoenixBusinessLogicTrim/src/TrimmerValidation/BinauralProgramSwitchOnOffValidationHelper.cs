/*
 * Keeps binaural program selection consistent with local program change enable while tinnitus is
 * on. Nothing happens unless both sides are selected and some signal generator register in the
 * legalize list reads "On". Locators come from the arguments' legalize list and are resolved
 * against the arguments' registers. If any binaural program selection register is disabled while
 * any local program change register is enabled, all resolved binaural program selection registers
 * are switched to enable. Control-direction validation then runs and its locators are returned.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// Validates the Prog key On/Off.
    /// </summary>
    [Export(typeof(BinauralProgramSwitchOnOffValidationHelper), IsSingleton = false)]
    internal class BinauralProgramSwitchOnOffValidationHelper
    {
        private readonly ControlDirectionValidationHelper controlDirectionValidationHelper;

        [ImportingConstructor]
        public BinauralProgramSwitchOnOffValidationHelper(ControlDirectionValidationHelper controlDirectionValidationHelper)
        {
            this.controlDirectionValidationHelper = controlDirectionValidationHelper;
        }
        public IEnumerable<TrimmerLocator> ValidateBinauralProgramControl(TrimmerValidateArguments arguments)
        {
            // One-sided fittings and fittings without tinnitus in any program get an empty result,
            // and control-direction validation is skipped for them as well.
            if (!arguments.InstrumentSelectionData.HasBoth() || !IsTinnitusOnInAnyProgram(arguments))
            {
                return Array.Empty<TrimmerLocator>();
            }

            var binauralCtrlProdReg = arguments.ProdRegsToLegalize.Where(p => p.Name == nameof(LocalControl.BinauralProgramSelection));
            // A capacity of 4 is only the initial size; more registers can still be added.
            var binauralProdRegs = new List<StringProdRegs>(4);

            foreach (var prodReg in binauralCtrlProdReg)
            {
                // Locators that don't resolve to a string register are dropped.
                var prodRegs = ProdRegsUtil.Find(arguments.ProdRegs, prodReg) as StringProdRegs;
                if (prodRegs is not null)
                {
                    binauralProdRegs.Add(prodRegs);
                }
            }

            var localProgCtrlProdRegs = arguments.ProdRegsToLegalize.Where(p => p.Name == nameof(LocalControl.LocalProgramChangeEnable));
            var localProdRegs = new List<StringProdRegs>(4);

            foreach (var prodReg in localProgCtrlProdRegs)
            {
                var prodRegs = ProdRegsUtil.Find(arguments.ProdRegs, prodReg) as StringProdRegs;
                if (prodRegs is not null)
                {
                    localProdRegs.Add(prodRegs);
                }
            }

            // Example: left binaural selection Disable and right local program change Enable, so
            // every binaural selection register becomes Enable; with no local register enabled,
            // nothing changes.
            if (binauralProdRegs.Any(p => p.Value == LocalControlProgramChangeEnableValues.Disable))
            {
                if (localProdRegs.Any(p => p.Value == LocalControlProgramChangeEnableValues.Enable))
                {
                    foreach (var p in binauralProdRegs)
                    {
                        p.Value = LocalControlProgramChangeEnableValues.Enable;
                    }
                }
            }

            // Uses the overload without a register name.
            return controlDirectionValidationHelper.ControlDirectionValidation(arguments);
        }

        /// <summary>
        /// This function is used to check wheter tinnitus in any programmes
        /// </summary>
        /// <param name="arguments">validate TrimmerValidateArguments arguments</param>
        /// <returns>True if tinnitus is ON in any programmes else false</returns>
        private static bool IsTinnitusOnInAnyProgram(TrimmerValidateArguments arguments)
        {
            foreach (var generatorProdRegLocators in arguments.ProdRegsToLegalize.Where(p => p.Name == nameof(HiProg.SignalGeneratorOn)))
            {
                // The property pattern matches only a non-null StringProdRegs whose Value is
                // exactly "On"; the first match returns true at once.
                if (ProdRegsUtil.Find(arguments.ProdRegs, generatorProdRegLocators) is StringProdRegs
                {
                    Value: "On"
                })
                {
                    return true;
                }
            }
            return false;
        }
    }

}

/*
 * Disables a group of binaural registers once the mode switches on both sides are off. It is built
 * with two register names: one for the per-side switch register and one for the binaural registers
 * to change. It reads each side's switch register and every binaural register from the accessible
 * registers, and acts only when the change action's value is disable.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// The Class BinauralValidationHelper is used to do the validation of the configured parameters.
    /// </summary>
    internal class BinauralValidationHelper
    {
        private readonly string sideProdRegsName;
        private readonly string binauralProdRegsName;


        /// <summary>
        /// Initializes a new instance of the BinauralValidationHelper class.
        /// </summary>
        public BinauralValidationHelper(string sideProdRegsName, string binauralProdRegsName)
        {
            this.sideProdRegsName = sideProdRegsName;
            this.binauralProdRegsName = binauralProdRegsName;
        }

        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            // Hearing-instrument registers on both sides and a sided locator are required;
            // otherwise there are no locators and no changes.
            if (!arguments.ProdRegs.HIProdRegs.HasBoth())
            {
                return Array.Empty<TrimmerLocator>();
            }

            var action = (TrimmerAction)arguments.ChangeAction;
            var binauralProdRegs = new List<StringProdRegs>();
            StrictSide? side = action.Locator.Side;
            if (side == null)
            {
                return Array.Empty<TrimmerLocator>();
            }

            var binauralModeSwitchSideProdRegsLeft = ProdRegsUtil.GetProdRegIfPossible<StringProdRegs>(arguments.AccessibleProdRegs, sideProdRegsName, null, StrictSide.Left);
            var binauralModeSwitchSideProdRegsRight = ProdRegsUtil.GetProdRegIfPossible<StringProdRegs>(arguments.AccessibleProdRegs, sideProdRegsName, null, StrictSide.Right);

            // Holds the switch registers per side so the opposite side can be tested with HasSide
            // before its value is read.
            var binauralModeSwitchSideProdReg = new Sideable<StringProdRegs>();
            binauralModeSwitchSideProdReg.Assign(StrictSide.Left, binauralModeSwitchSideProdRegsLeft);
            binauralModeSwitchSideProdReg.Assign(StrictSide.Right, binauralModeSwitchSideProdRegsRight);

            var binauralSwitchSidesProdRegLeftAndRight = ProdRegsUtil.GetProdRegs<StringProdRegs>(arguments.AccessibleProdRegs, binauralProdRegsName);
            binauralProdRegs.AddRange(binauralSwitchSidesProdRegLeftAndRight);

            // Example: left changed to Disable, and the right switch register is absent or reads
            // Disable, so every binaural register gets Disable; if the right one reads Enable,
            // nothing changes. Only the opposite side's register is read.
            if (action.Value.Equals(LocalControlBinauralBroadbandOnOffValues.Disable))
            {
                StrictSide oppositeSide = action.Locator.Side.Value.Flip();
                if (!binauralModeSwitchSideProdReg.HasSide(oppositeSide) || binauralModeSwitchSideProdReg.Value(oppositeSide).Value.Equals(LocalControlBinauralBroadbandOnOffValues.Disable))
                {
                    binauralProdRegs.ForEach(item => item.Value = LocalControlBinauralBroadbandOnOffValues.Disable);
                }
            }

            // The queued trimmers are returned whether or not anything was disabled.
            return arguments.TrimmersToValidate;
        }
    }
}

/*
 * Decides from the instrument's controls whether mute on/off is restricted, testing conditions in
 * a fixed order. Rechargeable devices and devices matching none of the button layouts are
 * restricted.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    [Serializable]
    public class MuteOnOffRestriction : TrimmerRestriction
    {
        public override bool Applicable(RestrictionArguments arguments)
        {
            var hi = arguments.HIKey;
            // This check comes first, so a rechargeable device is restricted whatever buttons it
            // has.
            if (hi.IsRechargeable())
            {
                return true;
            }
            // A lone single push button with no wheel is restricted only when the binaural
            // constraint is NoWL and the single-pushbutton priority variant contains
            // VolumeControlPriority.
            if (hi.HasSinglePushButton() && !hi.HasWheel() && !hi.HasWheelWithStopPoints())
            {
                if(LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelection, arguments.ProdRegs) == BinauralHardwareConstraint.NoWL &&
                    arguments.QueryVariabilityModel.GetVariant(hi.ToHearingDeviceConfiguration(), "FVM.SinglePushbuttonPriority").Contains("VolumeControlPriority"))
                {
                    return true;
                }
                return false;
            }
            if (hi.HasDoublePushButton() || hi.HasSingleAndDoublePushButton())
            {
                return false;
            }
            if(hi.HasSinglePushButton() && (hi.HasWheel() || hi.HasWheelWithStopPoints()))
            {
                return false;
            }
            // Reached only by devices matching none of the layouts above, for example with no push
            // button.
            return true;
        }
    }
}

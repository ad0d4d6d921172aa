/*
 * Converts the platform-neutral LedPatternWrapper into either of two native LED pattern enums,
 * Nibelung's and Nibelung2's, using the same table for both; LedPatternWrapperExtension holds the
 * reverse tables.
 */
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using LedPatternCPD = Nibelung.CPD.LedPattern;
using LedPatternCPD2 = Nibelung2.CPD.LedPattern;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl.Extensions
{
    public static class LedPatternExtension
    {
        /// <summary>
        /// Each case pairs members whose names differ, for example Ack becomes Pairing and NoPower
        /// becomes Off, so the table, not the names, defines the mapping; a change here must be
        /// mirrored in ToLedPatternWrapper so that round trips return the original member.
        /// </summary>
        public static LedPatternCPD ToLedPattern(this LedPatternWrapper val)
        {
            switch (val)
            {
                case LedPatternWrapper.Ack:
                    return LedPatternCPD.Pairing;
                case LedPatternWrapper.Failure:
                    return LedPatternCPD.Firmware;
                case LedPatternWrapper.Pairing:
                    return LedPatternCPD.Success;
                case LedPatternWrapper.PairDefined:
                    return LedPatternCPD.Charging;
                case LedPatternWrapper.PairUndefined:
                    return LedPatternCPD.Demo;
                case LedPatternWrapper.SolidBlueLed:
                    return LedPatternCPD.NoPowerLed;
                case LedPatternWrapper.Usb:
                    return LedPatternCPD.Uv;
                case LedPatternWrapper.ClearPairs:
                    return LedPatternCPD.Success2;
                case LedPatternWrapper.NoPower:
                    return LedPatternCPD.Off;
                case LedPatternWrapper.SolidBlue:
                    return LedPatternCPD.Chime;
                default:
                    // Values without a case, including undefined numbers, are cast by their
                    // underlying number unchanged; for example, a wrapper value of 42 with no case
                    // arrives as native 42, whatever member has that number, if any.
                    return (LedPatternCPD) val;
            }
        }
        /// <summary>
        /// Same pairs as ToLedPattern, aimed at the Nibelung2 enum; keep both tables and
        /// ToLedCPD2PatternWrapper in step.
        /// </summary>
        public static LedPatternCPD2 ToLedCPD2Pattern(this LedPatternWrapper val)
        {
            switch (val)
            {
                case LedPatternWrapper.Ack:
                    return LedPatternCPD2.Pairing;
                case LedPatternWrapper.Failure:
                    return LedPatternCPD2.Firmware;
                case LedPatternWrapper.Pairing:
                    return LedPatternCPD2.Success;
                case LedPatternWrapper.PairDefined:
                    return LedPatternCPD2.Charging;
                case LedPatternWrapper.PairUndefined:
                    return LedPatternCPD2.Demo;
                case LedPatternWrapper.SolidBlueLed:
                    return LedPatternCPD2.NoPowerLed;
                case LedPatternWrapper.Usb:
                    return LedPatternCPD2.Uv;
                case LedPatternWrapper.ClearPairs:
                    return LedPatternCPD2.Success2;
                case LedPatternWrapper.NoPower:
                    return LedPatternCPD2.Off;
                case LedPatternWrapper.SolidBlue:
                    return LedPatternCPD2.Chime;
                default:
                    // Unlisted values keep their number, as in ToLedPattern.
                    return (LedPatternCPD2)val;
            }
        }
    }
}

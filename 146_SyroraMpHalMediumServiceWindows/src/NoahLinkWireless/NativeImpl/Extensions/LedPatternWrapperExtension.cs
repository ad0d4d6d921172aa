/*
 * Converts the two native LED pattern enums, Nibelung's and Nibelung2's, back into
 * LedPatternWrapper, each method inverting the matching table in LedPatternExtension so that a
 * value sent out and read back keeps its member.
 */
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using LedPatternCPD = Nibelung.CPD.LedPattern;
using LedPatternCPD2 = Nibelung2.CPD.LedPattern;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl.Extensions
{
    public static class LedPatternWrapperExtension
    {
        /// <summary>
        /// Reverses ToLedPattern case by case: Pairing returns Ack, Firmware returns Failure, Chime
        /// returns SolidBlue, and so on, so none of the ten listed native names matches the wrapper
        /// name it produces.
        /// </summary>
        public static LedPatternWrapper ToLedPatternWrapper(this LedPatternCPD val)
        {
            switch (val)
            {
                case LedPatternCPD.Pairing:
                    return LedPatternWrapper.Ack;
                case LedPatternCPD.Firmware:
                    return LedPatternWrapper.Failure;
                case LedPatternCPD.Success:
                    return LedPatternWrapper.Pairing;
                case LedPatternCPD.Charging:
                    return LedPatternWrapper.PairDefined;
                case LedPatternCPD.Demo:
                    return LedPatternWrapper.PairUndefined;
                case LedPatternCPD.NoPowerLed:
                    return LedPatternWrapper.SolidBlueLed;
                case LedPatternCPD.Uv:
                    return LedPatternWrapper.Usb;
                case LedPatternCPD.Success2:
                    return LedPatternWrapper.ClearPairs;
                case LedPatternCPD.Off:
                    return LedPatternWrapper.NoPower;
                case LedPatternCPD.Chime:
                    return LedPatternWrapper.SolidBlue;
                default:
                    // Native members without a case pass through by their underlying number, so
                    // such a member reaches the wrapper as whatever wrapper member shares its
                    // number, or as an unnamed value.
                    return (LedPatternWrapper) val;
            }
        }

        /// <summary>
        /// Mirror of ToLedPatternWrapper for the Nibelung2 enum, reversing ToLedCPD2Pattern.
        /// </summary>
        public static LedPatternWrapper ToLedCPD2PatternWrapper(this LedPatternCPD2 val)
        {
            switch (val)
            {
                case LedPatternCPD2.Pairing:
                    return LedPatternWrapper.Ack;
                case LedPatternCPD2.Firmware:
                    return LedPatternWrapper.Failure;
                case LedPatternCPD2.Success:
                    return LedPatternWrapper.Pairing;
                case LedPatternCPD2.Charging:
                    return LedPatternWrapper.PairDefined;
                case LedPatternCPD2.Demo:
                    return LedPatternWrapper.PairUndefined;
                case LedPatternCPD2.NoPowerLed:
                    return LedPatternWrapper.SolidBlueLed;
                case LedPatternCPD2.Uv:
                    return LedPatternWrapper.Usb;
                case LedPatternCPD2.Success2:
                    return LedPatternWrapper.ClearPairs;
                case LedPatternCPD2.Off:
                    return LedPatternWrapper.NoPower;
                case LedPatternCPD2.Chime:
                    return LedPatternWrapper.SolidBlue;
                default:
                    // Same numeric pass-through as ToLedPatternWrapper for values outside the
                    // table.
                    return (LedPatternWrapper)val;
            }
        }
    }
}

/*
 * Returns true only for a generation of at least 7.0 where the instrument's device type and LED
 * values both match the expected strings.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.CommonUI.Support
{
    using static Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions; // the HipcConfiguration extensions of 202 (171 repeats some with the same signatures; this inner import is found first)
    public static class HipcConfigurationExtensions
    {
        public static bool HasSideRecognitionVisualIndicator(this HipcConfiguration? instrument, string generation)
        {
            // "7.0" and "7.2" pass while "6.9" returns false; Version.Parse throws on null or on a
            // single-part string such as "7".
            if (Version.Parse(generation) >= new Version(7, 0))
            {
                // A null instrument makes the ?. call yield null, so the comparison fails and the
                // method returns false.
                if (instrument?.HearingDeviceType() == "HIPC.HearingDeviceType.HI")
                {
                    if (instrument?.Led() == "HIPC.LED.BiColor")
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}

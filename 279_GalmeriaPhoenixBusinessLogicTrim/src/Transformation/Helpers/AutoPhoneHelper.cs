/*
 * Maps three prod reg strings to an auto-phone trimmer value: "Off" unless magnet detection is
 * "Enable", otherwise "MT", "M" or "T" depending on which inputs are not "Off".
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    internal static class AutoPhoneHelper
    {
        public static string GetTrimmerValueFromProdRegsValues(string magnetDetectionEnabled, string microphoneInput, string auxiliaryInput)
        {
            var trimmerValue = "Off";

            if (magnetDetectionEnabled.Equals("Enable"))
            {
                if (!microphoneInput.Equals("Off") && !auxiliaryInput.Equals("Off"))
                {
                    trimmerValue = "MT";
                }
                else if (!microphoneInput.Equals("Off"))
                {
                    trimmerValue = "M";
                }
                else
                {
                    // Reached when the microphone input is "Off", whatever the auxiliary input is,
                    // so ("Enable", "Off", "Off") gives "T".
                    trimmerValue = "T";
                }
            }

            return trimmerValue;
        }
    }
}

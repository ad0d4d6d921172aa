/*
 * Marks a side's Verifit temporary data as having a manually changed gain when the locator names a
 * gain or MPO setting. Locators without a side are ignored.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Class for handling Verifit transformation steps.
    /// </summary>
    internal static class VerifitHelper
    {
        /// <summary>
        /// Update temporary data for Verifit transformation.
        /// </summary>
        public static void UpdateVerifitTemporaryData(TrimmerLocator locator, GenericSystemData temporaryData)
        {
            if (!locator.Side.HasValue)
            {
                return;
            }

            // Case-sensitive whole-name match. "Gain", "MPO", "40Gain" and "Collapsed65MPO" match;
            // "GainOffset" does not.
            if (Regex.IsMatch(locator.Name, "^(Collapsed)?\\d*(Gain|MPO)$"))
            {
                var verifitTemporaryData = (VerifitTemporaryData)temporaryData.GetGeneralValue(locator.Side.Value, "VerifitTemporaryData");

                // Written back only on the first such change. If the side has no Verifit data,
                // nothing happens.
                if (verifitTemporaryData != null && !verifitTemporaryData.IsGainManuallyChanged)
                {
                    verifitTemporaryData.IsGainManuallyChanged = true;
                    temporaryData.SetGeneralValue(verifitTemporaryData, locator.Side.Value, "VerifitTemporaryData");
                }
            }
        }
    }
}

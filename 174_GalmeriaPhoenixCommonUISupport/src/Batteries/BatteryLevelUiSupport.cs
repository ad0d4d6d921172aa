using System;

namespace Galmeria.Phoenix.CommonUI.Support.Batteries
{
    /// <summary>
    /// Methods to help control which Tooltip to show based on the selected <see cref="BatterySideData"/> values.
    /// </summary>
    public static class BatteryLevelUiSupport
    {
        #region Methods

        /// <summary>
        /// Controls which tooltip key & format is selected based on a given <see cref="BatterySideData"/>.
        /// </summary>
        /// <param name="data">The <see cref="BatterySideData"/> to process to determine the desired tooltip.</param>
        /// <returns>The localization key string for the desired tooltip.</returns>
        public static string GetBatteryLevelToolTipKey(BatterySideData data)
        {
            // Charging texts apply only when fitting in the charger is supported and take priority
            // over every level tooltip.
            if (data.IsFittingInTheChargerSupported)
            {
                if (data.IsBatteryCharging == true)
                {
                    if (data.IsBatteryFullyCharged == true)
                    {
                        return "String.Batteries.BatteryLevel.Charging.FullyCharged.Description";
                    }
                    else
                    {
                        return "String.Batteries.BatteryLevel.Charging.Description";
                    }
                }
            }

            // When the too-low flag is known, the low-battery tooltip is never used; a false flag
            // falls through to the plain level tooltip.
            if (data.IsBatteryLevelTooLowForFitting != null)
            {
                if (data.IsBatteryLevelTooLowForFitting == true)
                {
                    if (!data.IsFittingInTheChargerSupported)
                    {
                        return "String.Batteries.BatteryIndicator.IsBatteryLevelTooLowForFitting.ToolTip.Format(BatteryLevel)";
                    }
                    else
                    {
                        return "String.Batteries.BatteryIndicator.IsBatteryLevelTooLowForFitting.FittingInTheCharger.ToolTip.Format(BatteryLevel)";
                    }
                }
            }
            else if (data.IsBatteryLow == true)
            {
                return "String.Batteries.BatteryIndicator.BatteryLow.ToolTip.Format(BatteryLevel)";
            }

            // Default tooltip, used also when charging is not supported or the battery is neither
            // too low nor low.
            return "String.Batteries.BatteryIndicator.BatteryLevel.ToolTip.Format(BatteryLevel)";
        }

        #endregion
    }
}

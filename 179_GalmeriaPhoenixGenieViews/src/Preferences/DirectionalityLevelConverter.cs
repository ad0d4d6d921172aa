/*
 * Translates DirectionalityLevel to HelpRuleState.PossibleStates and back, matching the five
 * members VeryHigh, High, Moderate, Low and VeryLow by name. For those five the two methods are
 * exact inverses; for example, Moderate becomes HelpRuleState.PossibleStates.Moderate and converts
 * back to Moderate.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.PreferenceManager;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    public static class DirectionalityLevelConverter
    {
        public static HelpRuleState.PossibleStates ToHelpRuleState(this DirectionalityLevel directionalityLevel)
        {
            switch (directionalityLevel)
            {
                case DirectionalityLevel.VeryHigh:
                    return HelpRuleState.PossibleStates.VeryHigh;
                case DirectionalityLevel.High:
                    return HelpRuleState.PossibleStates.High;
                case DirectionalityLevel.Moderate:
                    return HelpRuleState.PossibleStates.Moderate;
                case DirectionalityLevel.Low:
                    return HelpRuleState.PossibleStates.Low;
                case DirectionalityLevel.VeryLow:
                    return HelpRuleState.PossibleStates.VeryLow;
                // Any other value throws ArgumentException with the input in its message, instead
                // of falling back to a default level.
                default:
                    throw new ArgumentException("No DirectionalityLevel value for input:" + directionalityLevel.ToString());
            }
        }

        public static DirectionalityLevel ToDirectionalityLevel(this HelpRuleState.PossibleStates directionalityLevel)
        {
            switch (directionalityLevel)
            {
                case HelpRuleState.PossibleStates.VeryHigh:
                    return DirectionalityLevel.VeryHigh;
                case HelpRuleState.PossibleStates.High:
                    return DirectionalityLevel.High;
                case HelpRuleState.PossibleStates.Moderate:
                    return DirectionalityLevel.Moderate;
                case HelpRuleState.PossibleStates.Low:
                    return DirectionalityLevel.Low;
                case HelpRuleState.PossibleStates.VeryLow:
                    return DirectionalityLevel.VeryLow;
                default:
                    // The reverse direction also throws for unlisted states, and its message
                    // reuses the DirectionalityLevel wording.
                    throw new ArgumentException("No DirectionalityLevel value for input:" + directionalityLevel.ToString());
            }
        }
    }
}

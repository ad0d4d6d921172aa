/*
 * Converts DirectionalityType to DirectionalityRuleState.PossibleStates and back, pairing
 * OpenAutomatic, FullDirectional and PinnaOmni with the same-named states. For those three the
 * methods are inverses; for example, PinnaOmni maps to the PinnaOmni state and back to PinnaOmni.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.PreferenceManager;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    public static class ToDirectionalityTypeConverter
    {
        public static DirectionalityRuleState.PossibleStates ToDirectionalityRuleState(this DirectionalityType directionalityType)
        {
            switch (directionalityType)
            {
                case DirectionalityType.OpenAutomatic:
                    return DirectionalityRuleState.PossibleStates.OpenAutomatic;
                case DirectionalityType.FullDirectional:
                    return DirectionalityRuleState.PossibleStates.FullDirectional;
                case DirectionalityType.PinnaOmni:
                    return DirectionalityRuleState.PossibleStates.PinnaOmni;
                // Unlisted values throw ArgumentException. The message names the target type
                // through nameof and embeds the input, so renaming the enum keeps the text
                // current.
                default:
                    throw new ArgumentException($"No {nameof(DirectionalityRuleState.PossibleStates)} value for input: {directionalityType}");
            }
        }

        public static DirectionalityType ToDirectionalityType(this DirectionalityRuleState.PossibleStates directionalityRuleState)
        {
            switch (directionalityRuleState)
            {
                case DirectionalityRuleState.PossibleStates.OpenAutomatic:
                    return DirectionalityType.OpenAutomatic;
                case DirectionalityRuleState.PossibleStates.FullDirectional:
                    return DirectionalityType.FullDirectional;
                case DirectionalityRuleState.PossibleStates.PinnaOmni:
                    return DirectionalityType.PinnaOmni;
                // Throws in the same way for any state outside the three listed.
                default:
                    throw new ArgumentException($"No {nameof(DirectionalityType)} value for input: {directionalityRuleState}");
            }
        }
    }
}

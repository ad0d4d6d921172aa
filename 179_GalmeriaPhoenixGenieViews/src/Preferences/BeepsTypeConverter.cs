/*
 * Converts between the BeepsType preference value and BeepsRuleState.PossibleStates in both
 * directions. OnlyJingleOn pairs with JingleBeepsOn, and AllBeepsOn pairs with AllBeepsOn.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.PreferenceManager;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    public static class BeepsTypeConverter
    {
        public static BeepsRuleState.PossibleStates ToBeepsRuleState(this BeepsType beepType)
        {
            switch (beepType)
            {
                case BeepsType.OnlyJingleOn:
                    return BeepsRuleState.PossibleStates.JingleBeepsOn;
                case BeepsType.AllBeepsOn:
                    return BeepsRuleState.PossibleStates.AllBeepsOn;
                // Any other value, such as an integer cast to the enum, throws ArgumentException
                // instead of picking a state, so a round trip works only for the two mapped
                // members.
                default:
                    throw new ArgumentException("No BeepsType value for input:" + beepType.ToString());
            }
        }

        public static BeepsType ToBeepsType(this BeepsRuleState.PossibleStates beepType)
        {
            switch (beepType)
            {
                case BeepsRuleState.PossibleStates.JingleBeepsOn:
                    return BeepsType.OnlyJingleOn;
                case BeepsRuleState.PossibleStates.AllBeepsOn:
                    return BeepsType.AllBeepsOn;
                default:
                    throw new ArgumentException("No BeepsRuleState.PossibleStates value for input:" + beepType.ToString());
            }
        }
    }
}

/*
 * Event carrying two edited age group values, AgeGroup1 and AgeGroup2, as doubles, to its
 * subscribers.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public class UiPreferenceAgeGroupsEditedEvent : PhoenixEvent<UiPreferenceAgeGroupsEditedEvent>
    {
        public double AgeGroup1 { get; set; }

        public double AgeGroup2 { get; set; }
    }
}

/*
 * Declares an empty PhoenixEvent subtype that acts only as a distinct event type and carries no
 * data of its own.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    internal class PreferenceCommandsRequerySuggestedEvent : PhoenixEvent<PreferenceCommandsRequerySuggestedEvent>
    {
    }
}

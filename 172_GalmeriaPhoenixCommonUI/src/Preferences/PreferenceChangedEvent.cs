using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Preferences
{
    /// <summary>
    /// Published by the preference manager after the preference at <see cref="Path"/> has been written.
    /// </summary>
    public class PreferenceChangedEvent : PhoenixEvent<PreferenceChangedEvent>
    {
        public PreferencePath Path { get; set; }
    }
}

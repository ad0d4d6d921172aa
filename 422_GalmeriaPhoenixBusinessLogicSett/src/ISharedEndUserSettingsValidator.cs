using Galmeria.Phoenix.BusinessLogic.SharedEndUserSettings;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    /// <summary>
    /// Checks the end-user settings the two ears share (the instrument's shared end-user settings map).
    /// </summary>
    public interface ISharedEndUserSettingsValidator
    {
        /// <summary>
        /// Resets the shared end-user settings that differ between the ears to their prescribed value.
        /// </summary>
        void EnforceValidationOfSharedEndUserSettings(SessionData sessionData);

        /// <summary>
        /// The units of the session's shared end-user settings map; null when the instrument shares none.
        /// </summary>
        SEUSUnit[] GetSharedEndUserSettingsUnits(SessionData sessionData);
    }
}

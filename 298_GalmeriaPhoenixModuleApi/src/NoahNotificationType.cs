/*
 * Kinds of event delivered via NoahNotificationEventArgs; the names after RequestForSamples are
 * aliases sharing earlier values, so ToString on a shared value may return either name.
 */
namespace Galmeria.Phoenix.ModuleApi
{
    public enum NoahNotificationType : int
    {
        None = 0,
        ModuleDisconnect = 1,
        SessionRemoved = 2,
        ActionAdded = 3,
        ActionRemoved = 4,
        ActionUpdated = 5,
        PatientChanged = 6,
        PatientUpdated = 7,
        CanSwitchPatientCanceled = 8,
        Other = 9,
        SessionChanged = 10,
        ViewActionRequest = 11,
        UIActionVisibilityChanged = 12,
        QuitApplication = 13,
        RequestForSamples = 14,
        /// <summary>
        /// Unknown equals Other (9), so a check for Unknown also matches Other.
        /// </summary>
        Unknown = Other,
        ActionDeleted = ActionRemoved,
        ActionSaved = ActionUpdated,
        ActionSavedAsNew = ActionAdded,
        ConnectionLost = ModuleDisconnect,
        ClientUpdated = PatientUpdated,
        ClientSwitched = PatientChanged,
    }
}

namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>
    /// Tells subscribers of EventReceived which host event occurred; None is zero, the default.
    /// </summary>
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
    }
}

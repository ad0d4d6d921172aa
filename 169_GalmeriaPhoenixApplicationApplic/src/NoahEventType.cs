namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public enum NoahEventType
    {
        /// <summary>
        /// Zero is Undefined, so an unset value matches no real event.
        /// </summary>
        Undefined = 0,

        AudiogramChanged = 1,

        DisconnectRequested = 2,

        SwitchPatientRequested = 3,

        SwitchPatientCompleted = 4,

        ClientChanged = 5,
        NewAudiogramAvailable = AudiogramChanged,
        DisconnectRequest = DisconnectRequested,
        SwitchPatientRequest = SwitchPatientRequested,
        OfficeClientChanged = ClientChanged,
        // The office events 179's SaveSettingsViewModel blocks while it saves before quitting (own values)
        Quit = 6,
        Open = 7,
        Create = 8,
    }
}

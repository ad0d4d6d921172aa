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
        // h12ad: own values: the office events 179 SaveSettingsViewModel blocks while it saves before the office or the power-off quit (the
        // office's quit, open and create requests); not iterated
        Quit = 6,
        Open = 7,
        Create = 8,
    }
}

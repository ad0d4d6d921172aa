namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum ConnectDetectState
    {
        NotConnected,
        Detecting,
        Connecting,
        Connected,
        // Read by the office module (a connect or detect that ended in an error)
        Error,
        // The names 179's ConnectionModule sets: no instrument connected after a disconnect or a failed connect, a connect
        // (or conflict resolution) going on, a detection going on
        NotApplicable = NotConnected,
        Connection = Connecting,
        Detection = Detecting,
        // 179's DetectConnectCommands: a connection flagged as noisy (still connected: detect may run from it); a state of its own
        ConnectedNoise = 5,
        // 179's TechnicalMeasurementsViewModel (a re-detect that ended with validated instruments: technical modes are reset): a state of its own
        DetectedWithCybersecurityValidated = 6,
        // 179's AutoFitViewModel: nothing going on (no connect/detect; as NotApplicable) and a detect/connect that ended with the instruments connected
        Idle = NotConnected,
        Finished = Connected,
        // 179's incompatible programs notice stays while a detect has found a new session: a state of its own
        DetectedNewSession = 7
    }
}

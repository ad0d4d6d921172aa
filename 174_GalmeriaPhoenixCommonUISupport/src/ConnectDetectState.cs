namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum ConnectDetectState
    {
        NotConnected,
        Detecting,
        Connecting,
        Connected,
        // h11l: read by the office module (a connect or detect that ended in an error)
        Error,
        // h12u: the names 179's ConnectionModule sets: no instrument connected after a disconnect or a failed connect, a connect
        // (or conflict resolution) going on, a detection going on
        NotApplicable = NotConnected,
        Connection = Connecting,
        Detection = Detecting
    }
}

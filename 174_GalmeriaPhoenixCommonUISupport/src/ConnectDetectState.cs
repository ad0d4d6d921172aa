namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum ConnectDetectState
    {
        NotConnected,
        Detecting,
        Connecting,
        Connected,
        // h11l: read by the office module (a connect or detect that ended in an error)
        Error
    }
}

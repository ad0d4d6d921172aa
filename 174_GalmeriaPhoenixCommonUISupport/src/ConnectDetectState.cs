namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum ConnectDetectState
    {
        NotConnected,
        Detecting,
        Connecting,
        Connected
    }
}

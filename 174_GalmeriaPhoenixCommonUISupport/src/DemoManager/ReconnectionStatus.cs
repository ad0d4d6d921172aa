namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    /// <summary>
    /// NotStarted is 0, the default.
    /// </summary>
    public enum ReconnectionStatus
    {
        NotStarted,
        Reconnecting,
        Connected,
        NotConnected
    }
}

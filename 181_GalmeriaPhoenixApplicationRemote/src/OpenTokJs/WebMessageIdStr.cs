namespace Galmeria.Phoenix.Application.RemoteAssistance.OpenTokJs
{
    /// <summary>
    /// Message ids that pick the data type an incoming page message is deserialized into.
    /// </summary>
    public static class WebMessageIdStr
    {
        public static string DeviceList => "DeviceList";
        public static string ErrorOT => "ErrorOT";
    }
}

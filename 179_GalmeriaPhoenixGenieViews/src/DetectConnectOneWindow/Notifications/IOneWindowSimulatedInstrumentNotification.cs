namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications
{
    /// <summary>
    /// Marks the one-window notifications that apply to simulated instruments (instruments not really detected):
    /// InstrumentNotificationHelper imports them as this contract and evaluates them, as IOneWindowNotification, for the
    /// instruments whose IsRealDetectedDevice is false.
    /// </summary>
    public interface IOneWindowSimulatedInstrumentNotification
    {
    }
}

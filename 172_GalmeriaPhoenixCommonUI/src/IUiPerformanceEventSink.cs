/*
 * Receives written events and creates sensors, checking by sensor name whether each is enabled.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IUiPerformanceEventSink
    {
        bool IsEnabled(string sensorName);
        IUIPerformanceSensor CreateSensor(string sensorName, string description = null);
        /// <summary>
        /// Its signature matches EventWrittenHandler, so this method can serve as that delegate.
        /// </summary>
        void OnEventWritten(string eventName, string eventDetails);
    }
}

/*
 * Creates named sensors with event details, and says which names are enabled.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IUiPerformanceSensorFactory
    {
        bool IsEnabled(string sensorName);
        IUIPerformanceSensor Create(string sensorName, string eventDetails);
    }
}

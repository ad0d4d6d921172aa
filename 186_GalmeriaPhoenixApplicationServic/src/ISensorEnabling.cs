/*
 * Exposes sensor groups, per-sensor enable entries and a settable list of validation errors, plus
 * an enabled check by sensor name.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public interface ISensorEnabling
    {
        IEnumerable<SensorGroup> SensorGroups { get; }
        IEnumerable<SensorEnable> SensorEnableList { get; }
        List<string> ValidationErrorList { get; set; }
        bool IsSensorEnabled(string sensorName);
    }
}

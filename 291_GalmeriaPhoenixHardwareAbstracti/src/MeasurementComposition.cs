/*
 * Input levels to measure, one array per side; StartMeasurement takes this and MeasurementFinished
 * returns one.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public class MeasurementComposition
    {
        [DataMember]
        public Sideable<LevelId[]> InputLevels { get; set; }
    }
}

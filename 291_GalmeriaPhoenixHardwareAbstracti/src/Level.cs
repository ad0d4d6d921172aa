/*
 * Pairs a LevelId with a display name; GetMeasurementLevels returns an array of these.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public class Level
    {
        [DataMember]
        public LevelId Id { get; set; }
        
        [DataMember]
        public string Name { get; set; }
    }
}

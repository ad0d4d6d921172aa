using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    /// <summary>
    /// Settings sent through SetDeviceConfiguration: mode, rationale, stimulus, RECD source and the
    /// client setup.
    /// </summary>
    [DataContract]
    public class DeviceConfiguration
    {
        public MeasurementMode MeasurementMode { get; set; }
        public RationaleId Rationale { get; set; }
        public StimulusId StimulusId { get; set; }
        public RECDSource RECDSource { get; set; }
        public SetupConfiguration SetupConfiguration { get; set; }
    }
}

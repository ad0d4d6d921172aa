using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    /// <summary>
    /// Setup the device reports with MeasurementFinished, carried as text plus RECD per side.
    /// </summary>
    [DataContract]
    public class DeviceSetup
    {
        public string Mode { get; set; }
        public string MeasurementSignal { get; set; }
        public string RemSystemRationale { get; set; }
        public string MeasurementSystem { get; set; }
        public Sideable<RECD> Recd { get; set; }
    }
}

namespace Syrora.MpConfig
{
    /// <summary>
    /// Representation of a programming device.
    /// </summary>
    public class ProgrammingDevice
    {
        /// <summary>
        /// Id of device
        /// </summary>
        public string Id;

        /// <summary>
        /// Group of device
        /// </summary>
        public string DeviceGroup;
    }
}

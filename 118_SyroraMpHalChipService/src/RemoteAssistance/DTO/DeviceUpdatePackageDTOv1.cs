namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// Package containing the raw data of a CHIPCOM update package.
    /// </summary>
    public class DeviceUpdatePackageDTOv1
    {
        /// <summary>
        /// Custom information defined in the Devicetype.xml files. 
        /// </summary>
        public string[]? Info { get; set; }

        /// <summary>
        /// manifest.txt bytes
        /// </summary>
        public byte[]? Manifest { get; set; }

        /// <summary>
        /// data.bin bytes
        /// </summary>
        public byte[]? Data { get; set; }
    }
}

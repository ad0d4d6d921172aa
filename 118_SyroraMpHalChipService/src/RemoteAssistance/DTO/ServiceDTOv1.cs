using System;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// DTO describing a service by its id and version
    /// </summary>
    public class ServiceDTOv1
    {
        /// <summary>
        /// Service id
        /// </summary>
        public uint Id { get; set; }

        /// <summary>
        /// Version
        /// </summary>
        public Version Version { get; set; } = default!;
    }
}

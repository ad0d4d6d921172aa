using System;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// Custom parameter for connection option
    /// </summary>
    public class ConnectionOptionsDTOv1
    {
        /// <summary>
        /// Enter instrument in a locked state
        /// </summary>
        public bool EnterLocked { get; set; }
        /// <summary>
        /// Enter instrument into High Speed Programming Mode
        /// </summary>
        public bool EnterHighSpeedProgrammingMode { get; set; }
        /// <summary>
        /// Token used to verify the uses is allowed
        /// to enter high speed programming mode
        /// </summary>
        public Guid UpdateToken { get; set; }
        /// <summary>
        /// Optional Hiid to configure a device with if the instrument
        /// return that it is in TransportConfigured state.
        /// Hiid must be set to the same instrument as the connected one.
        /// </summary>
        public HiidDataDTOv1? TargetHiid { get; set; }
        /// <summary>
        /// Connection option
        /// </summary>
        public bool KeepSopiSession { get; set; }
    }
}

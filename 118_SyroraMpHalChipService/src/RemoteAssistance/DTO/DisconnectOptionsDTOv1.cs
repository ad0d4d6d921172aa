using System;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// Custom parameter for disconnection options
    /// </summary>
    public class DisconnectOptionsDTOv1
    {
        /// <summary>
        /// Constructor for DisconnectOptionDTO
        /// </summary>
        /// <param name="connectionTypes">ConnectionType for sets of flags</param>
        public DisconnectOptionsDTOv1(ConnectionTypesDTOv1 connectionTypes)
        {
            // ConnectionTypes is set only here and has no setter, so it cannot change after
            // construction.
            ConnectionTypes = connectionTypes;
        }

        /// <summary>
        /// Gets connection types
        /// </summary>
        public ConnectionTypesDTOv1 ConnectionTypes { get; }
        /// <summary>
        /// Gets or sets type of connection
        /// </summary>
        public DisconnectFlagsDTOv1 DisconnectFlags { get; set; }
        /// <summary>
        /// Gets or sets UpdateToken
        /// </summary>
        public Guid UpdateToken { get; set; }
        /// <summary>
        /// Gets or sets KeepSopiSession
        /// </summary>
        [Obsolete("Legacy flag used for backwards compatibility")]
        public bool KeepSopiSession { get; set; }
    }
}

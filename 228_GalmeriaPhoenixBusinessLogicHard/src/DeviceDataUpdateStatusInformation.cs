namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;

    /// <summary>
    /// Contains the <see cref="DeviceDataUpdateStatus"/>, and if the former is in Initial state, the <see cref="UpdateToken"/> that should be supplied to BeginUpdateSessionAsync.
    /// </summary>
    public class DeviceDataUpdateStatusInformation
    {
        /// <summary>
        /// Gets or sets DeviceUpdateStatus.
        /// </summary>
        public DeviceDataUpdateStatus DeviceDataUpdateStatus { get; set; }

        /// <summary>
        /// Gets or sets UpdateToken.
        /// </summary>
        public Guid UpdateToken { get; set; }
    }
}

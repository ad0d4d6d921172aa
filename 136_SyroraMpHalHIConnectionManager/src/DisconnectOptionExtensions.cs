using System;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.HIConnectionManager
{
    public static class DisconnectOptionExtensions
    {
        /// <summary>
        /// Every option maps to one flag, and a value outside the listed cases throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static DisconnectFlags ToDisconnectOptions(this DisconnectOption disconnectOption)
        {
            switch (disconnectOption)
            {
                case DisconnectOption.AutoReconnect:
                    return DisconnectFlags.AutoReconnect;
                // Default maps to Force and Force maps to None; callers depend on this exact
                // pairing.
                case DisconnectOption.Default:
                    return DisconnectFlags.Force;
                case DisconnectOption.Force:
                    return DisconnectFlags.None;
                case DisconnectOption.IncomingDisconnect:
                    return DisconnectFlags.IncomingDisconnect;
                case DisconnectOption.AirTransport:
                    return DisconnectFlags.AirTransport;
                case DisconnectOption.OcclusionControl:
                    return DisconnectFlags.OcclusionControl;
                default:
                    throw new ArgumentOutOfRangeException(nameof(disconnectOption));
            }
        }
    }
}

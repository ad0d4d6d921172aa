/*
 * Translates a DisconnectOption into the chip service's DisconnectFlags. Each option gets one
 * flag, and several options share a flag. Any value that is not listed throws, so a new member
 * added to the enum needs a case here.
 */
using System;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.HIConnectionManager
{
    public static class DisconnectOptionExtensions
    {
        /// <summary>
        /// Example: Restart and RestartSoftReset both give DisconnectFlags.Reset, while
        /// RestartFactorySettingsRestore gives ClearInstrument.
        /// </summary>
        public static DisconnectFlags ToDisconnectOptions(this DisconnectOption disconnectOption)
        {
            switch (disconnectOption)
            {
                // AutoReconnect, IncomingDisconnect, AirTransport and OcclusionControl each map to
                // the flag of the same name.
                case DisconnectOption.AutoReconnect:
                    return DisconnectFlags.AutoReconnect;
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
                // The options that name no reset or power-off (the app's plain disconnects, the
                // unpairing's stop, Phoenix's disconnect, listen mode and core dump) disconnect
                // with no flag.
                case DisconnectOption.None:
                case DisconnectOption.NoReset:
                case DisconnectOption.Stop:
                case DisconnectOption.Disconnect:
                case DisconnectOption.EnterListenMode:
                case DisconnectOption.CoreDump:
                    return DisconnectFlags.None;
                case DisconnectOption.PowerOffToShelf:
                    return DisconnectFlags.PowerOffToShelfMode;
                case DisconnectOption.Reset:
                // Restart and RestartSoftReset share Reset with Reset itself, so the flag alone
                // cannot tell them apart.
                case DisconnectOption.Restart:
                case DisconnectOption.RestartSoftReset:
                    return DisconnectFlags.Reset;
                // SilentReset and HardReset keep their own flags instead of the shared Reset.
                case DisconnectOption.SilentReset:
                    return DisconnectFlags.SilentReset;
                case DisconnectOption.HardReset:
                    return DisconnectFlags.HardReset;
                case DisconnectOption.RestartFactorySettingsRestore:
                    return DisconnectFlags.ClearInstrument;
                default:
                    // Thrown for values with no case, including integer casts outside the enum's
                    // members.
                    throw new ArgumentOutOfRangeException(nameof(disconnectOption));
            }
        }
    }
}

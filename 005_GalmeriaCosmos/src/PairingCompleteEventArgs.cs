/*
 * Event data for IBLEConnection.PairingComplete: an error exception, flags and the permanent
 * address.
 */
using System;

namespace Galmeria.Cosmos
{
    public class PairingCompleteEventArgs : EventArgs
    {
        public Exception error;
        public ushort flags;
        public BdAddr permanentAddress;
    }
}

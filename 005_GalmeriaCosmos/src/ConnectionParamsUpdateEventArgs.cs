/*
 * Raised through IBLEConnection.ConnectionParamsUpdate; pairs the proposed parameters with a
 * writable accept flag.
 */
namespace Galmeria.Cosmos
{
    using System;

    public class ConnectionParamsUpdateEventArgs : EventArgs
    {
        public ConnectionParamsUpdate connectionParams;
        public bool accept;
    }
}

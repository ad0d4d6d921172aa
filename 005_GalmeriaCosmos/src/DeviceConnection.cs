/*
 * Event data for ConnectionChanged handlers: whether the device is connected, and the current link
 * quality.
 */
using System;

namespace Galmeria.Cosmos
{
    public delegate void ConnectionChanged(DeviceConnection status);

    public class DeviceConnection : EventArgs
    {
        public int                  linkQuality;    // Link quality between 0..100
        public bool                 connected;      //  Device connection.
    }

}

/*
 * Event data for neckloop connection state, and for the per-side Nearlink link state with its
 * quality.
 */
using System;

namespace Galmeria.Cosmos
{
    public class NeckloopStatus : EventArgs
    {
        public bool bConnected;
    };

    public class NearLinkLinkStatus : EventArgs
    {
        public Side side;
        public bool connected;
        public byte linkQuality;
    }
}

/*
 * Event data raised through IBLEConnection.IoCapabilityReq: IO capability, MITM, bonding, key
 * distribution and OOB settings, with the OOB hash and random values as raw bytes.
 */
using System;

namespace Galmeria.Cosmos
{
    public class IoCapabilityResponseEventArgs : EventArgs
    {
        public IoCapability capability;
        public MitmSetting mitm;
        public bool bonding;
        public KeyDistribution keyDistribution;
        public OobDataSetting oobData;
        public byte[] oobHashC;
        public byte[] oobRandR;
    }
}

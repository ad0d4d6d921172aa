/*
 * Declares the peer device kinds and a bonding-list entry. The bond list is exposed as a
 * synchronous property, while LoadBLEBondingList is a separate awaitable call that reports success
 * as a bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galmeria.Cosmos
{
    public enum PeerDeviceType
    {
        Unknown = 0,
        HearingInstrument = 1,
        RemoteControl = 2,
        Tv = 3,
        Microphone = 4,
        AudioClip = 5,
        FittingDongle = 6,
        Able = 7,
        Free = 255
    }

    public struct PeerData
    {
        public PeerDeviceType DeviceType;
        public byte[] BdAddr;
        public int Flags;
    }

    public interface IDeveloperProductSupport
    {
        Task<bool> LoadBLEBondingList(); 
        List<PeerData> GetBLEBondingList { get; }

    }
}

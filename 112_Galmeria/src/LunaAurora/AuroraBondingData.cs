/*
 * Turns a raw bonding data block into a list of PeerData. Parse accepts only version 8.7 or newer.
 * ParseV870 then checks the size, copies the bytes into the packed struct and maps each peer slot.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Galmeria.Cosmos;

namespace LunaAurora
{
    public class AuroraBondingData
    {
        /// <summary>
        /// Returns false with null peers below 8.7; e.g. 8.6 fails, while 8.7 and 9.0 parse.
        /// </summary>
        public static bool Parse(byte major, byte minor, byte[] bondingData, out List<PeerData> peers)
        {
            if (IsNewerThanOrEqualTo(8, 7, major, minor)) {
                return ParseV870(bondingData, out peers);
            }
            peers = null;
            return false;
        }

        private static bool ParseV870(byte[] bondingData, out List<PeerData> peers)
        {
            // The buffer must hold at least the marshalled size, 997 bytes; extra bytes are
            // ignored.
            if (bondingData == null || bondingData.Length < Marshal.SizeOf(typeof(AuroraV870BondingData))) {
                peers = null;
                return false;
            }

            // Pinning keeps the array still while PtrToStructure copies from its address.
            GCHandle bondingDataHandle = GCHandle.Alloc(bondingData, GCHandleType.Pinned);
            AuroraV870BondingData auroraBondingData = (AuroraV870BondingData)Marshal.PtrToStructure(bondingDataHandle.AddrOfPinnedObject(), typeof(AuroraV870BondingData));
            bondingDataHandle.Free();

            peers = new List<PeerData>();
            // One PeerData for each of the 12 slots whatever it holds; other peer fields are
            // dropped.
            foreach (AuroraV870PeerData auroraPeer in auroraBondingData.peer_data) {
                peers.Add(new PeerData
                {
                    DeviceType = (PeerDeviceType)auroraPeer.peer_device_type,
                    BdAddr = auroraPeer.peer_bd_addr,
                    Flags = auroraPeer.flags
                });
            }
            return true;
        }

        /// <summary>
        /// True when version b is at least a: a higher b major wins, an equal major needs b minor
        /// at least a minor. Example: a 8.7, b 8.9 true, b 7.9 false.
        /// </summary>
        private static bool IsNewerThanOrEqualTo(byte aMajor, byte aMinor, byte bMajor, byte bMinor)
        {
            if(bMajor > aMajor) {
                return true;
            }
            if (bMajor == aMajor && bMinor >= aMinor) {
                return true;
            }
            return false;
        }
    }
}

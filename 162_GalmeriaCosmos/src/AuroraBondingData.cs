using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Parsing the bonding data in a class means it is version ready to add>
    /// </summary>
    public class AuroraBondingData
    {
        /// <summary>
        /// Parse the bonding data with a command version number>
        /// </summary>
        /// <param name="major">Command major version</param>
        /// <param name="minor">Command minor version</param>
        /// <param name="bondingData">Bonding data that follows version</param>
        /// <param name="peers">List of peers when sucess</param>
        /// <returns>Success or fail</returns>
        public static bool Parse(byte major, byte minor, byte[] bondingData, out List<PeerData> peers)
        {
            // Only version 8.7 or newer has a known layout. For example, 8.7 and 9.0 are parsed,
            // but 8.6 fails with null peers.
            if (IsNewerThanOrEqualTo(8, 7, major, minor))
            {
                return ParseV870(bondingData, out peers);
            }

            peers = null;
            return false;
        }

        private static bool ParseV870(byte[] bondingData, out List<PeerData> peers)
        {
            // The buffer must hold at least one full fixed-size record. Extra trailing bytes are
            // ignored.
            if (bondingData == null || bondingData.Length < Marshal.SizeOf(typeof(AuroraV870BondingData)))
            {
                peers = null;
                return false;
            }
            // The array is pinned so its address stays fixed while the structure is copied out of
            // it.
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(bondingData, System.Runtime.InteropServices.GCHandleType.Pinned);
            AuroraV870BondingData data = (AuroraV870BondingData)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(AuroraV870BondingData));
            handle.Free();

            peers = new List<PeerData>();

            // There is one entry per fixed slot in the record, so unused slots are added too.
            foreach (AuroraV870PeerData peerData in data.peer_data)
            {
                peers.Add(new PeerData() { DeviceType = (PeerDeviceType)peerData.peer_device_type, BdAddr = peerData.peer_bd_addr, Flags = peerData.flags });
            }

            return true;
        }

        private static bool IsNewerThanOrEqualTo(byte aMajor, byte aMinor, byte bMajor, byte bMinor)
        {
            // This compares the major version first and uses the minor version only on a tie. Here
            // a is the threshold and b is the reported version.
            if ((bMajor > aMajor) || ((bMajor == aMajor) && (bMinor >= aMinor)))
            {
                return true;
            }
            return false;
        }
    }
}

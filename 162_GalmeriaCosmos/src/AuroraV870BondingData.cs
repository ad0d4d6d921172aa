/*
 * Describes the byte-for-byte layout of a bonding record with twelve peer slots, shared keys and
 * access addresses, so it can be marshaled to or from unmanaged memory. The twelve
 * AuroraV870PeerData entries are embedded inline after the key material.
 */
using System.Runtime.InteropServices;
using Galmeria.Cosmos;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Pack=1 removes padding, so each field starts right after the previous one, and the alignment
    /// noted on some fields depends only on the sizes of the fields before it.
    /// </summary>
    [StructLayout( LayoutKind.Sequential, Pack = 1 )]
    public struct AuroraV870BondingData
    {
        public const byte NumberOfPeers = 12;
        public const byte KeyLen = 16;
        public const byte AccessAddrLen = 4;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = NumberOfPeers )]
        public byte[] peer_order;
        public uint ble_programs_version;
        public uint gatt_client_peer_svc_discovery_done_mask;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = KeyLen * NumberOfPeers )]
        public byte[] peer_irk_list;

        [MarshalAs( UnmanagedType.ByValArray, SizeConst = KeyLen )]
        public byte[] oble_unicast_ltk;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = KeyLen )]
        public byte[] oble_multicast_ltk;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = AccessAddrLen )]
        public byte[] oble_unicast_access_addr;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = AccessAddrLen )]
        public byte[] oble_multicast_access_addr;

        /// <summary>
        /// The fields before this one total 12+4+4+192+16+16+4+4 = 252 bytes, a multiple of 4,
        /// which places this array on a 4-byte boundary; resizing any earlier field shifts it.
        /// </summary>
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = NumberOfPeers )]
        public AuroraV870PeerData[] peer_data;    // Must be 4-byte aligned
        public byte settings;
    }
}
namespace Galmeria.Cosmos
{
    public struct AuroraV870PeerData
    {
        public const byte BdAddrLen = 6;
        public const byte TotalLtkLen = 27;
        public const byte TotalCharHandlesLen = 23;
        public byte peer_device_type;
        public byte own_role;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = BdAddrLen )]
        public byte[] peer_bd_addr;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = TotalLtkLen )]
        public byte[] ltk;  /**< Must be 4-byte aligned */

        /// <summary>
        /// The type, role and address put ltk at offset 8, and the 27-byte ltk ends at 35, so this
        /// byte moves flags to offset 36; each entry is 62 bytes.
        /// </summary>
        public byte padding1;
        public byte flags;
        public byte peer_auth_level;
        public byte oble_index;

        [MarshalAs( UnmanagedType.ByValArray, SizeConst = TotalCharHandlesLen )]
        public byte[] gatt_client_char_handles;
    }
}

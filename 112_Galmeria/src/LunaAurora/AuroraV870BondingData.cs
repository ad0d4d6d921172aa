/*
 * Mirrors the byte layout of a bonding data block so Marshal.PtrToStructure can fill it. With Pack
 * 1 no padding is added, and each SizeConst fixes an array's length. A peer entry takes 62 bytes
 * and the whole block 997.
 */
using System;
using System.Runtime.InteropServices;

namespace LunaAurora
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AuroraV870BondingData
    {
        /// <summary>
        /// Count of peer_data entries; peer_order and peer_irk_list use the same 12 as a literal.
        /// </summary>
        public const byte NumberOfPeers = 12;

        public const byte KeyLen = 16;
        public const byte AccessAddrLen = 4;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] peer_order;

        public UInt32 ble_programs_version;
        public UInt32 gatt_client_peer_svc_discovery_done_mask;

        /// <summary>
        /// One 16-byte key per peer: 12 × 16 = 192 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12 * KeyLen)]
        public byte[] peer_irk_list;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = KeyLen)]
        public byte[] oble_unicast_ltk;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = KeyLen)]
        public byte[] oble_multicast_ltk;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = AccessAddrLen)]
        public byte[] oble_unicast_access_addr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = AccessAddrLen)]
        public byte[] oble_multicast_access_addr;

        /// <summary>
        /// 12 entries of 62 bytes, 744 in all, starting at offset 252, so settings is the last
        /// byte, at 996.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NumberOfPeers)]
        public AuroraV870PeerData[] peer_data;

        public byte settings;
    }

    /// <summary>
    /// No explicit StructLayout, so the default sequential layout applies; with only byte fields no
    /// padding is added.
    /// </summary>
    public struct AuroraV870PeerData
    {
        public const byte BdAddrLen = 6;
        public const byte TotalLtkLen = 27;            // MAX([SmpBleLongTermKeyReplyReq == 32, SmpBleSlaveLongTermKeyReplyReq == 28] - [opcode len 2]  +  16[Guard SSP_KEY_VALUE_SIZE==16])
        public const byte TotalCharHandlesLen = 23;

        public byte peer_device_type;
        public byte own_role;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = BdAddrLen)]
        public byte[] peer_bd_addr;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = TotalLtkLen)]
        public byte[] ltk;
        /// <summary>
        /// At offset 35, after the 27-byte ltk, so flags lands at 36.
        /// </summary>
        public byte padding1;           //padding to word align next member

        public byte flags;

        public byte peer_auth_level;
        public byte oble_index;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = TotalCharHandlesLen)]
        public byte[] gatt_client_char_handles;
    }
}

/*
 * Holds lookup tables for communication media: the name each medium shows in a connection string,
 * legacy medium-type codes and the wireless-only set, plus two helpers built on them.
 */
using System.Collections.Generic;
using System.Linq;

using BL = Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    public static class MediumHelper
    {
        /// <summary>
        /// IsWirelessConnection matches these names as substrings of a connection string.
        /// </summary>
        public static readonly Dictionary<BL.CommunicationMedium, string> MediumNameMapper = new Dictionary<BL.CommunicationMedium, string>
        {
            { BL.CommunicationMedium.WirelessPairing, "PairingModeBle" },
            { BL.CommunicationMedium.WirelessReconnect, "ReconnectMultipleBle" },
            { BL.CommunicationMedium.WirelessRemoteAssistance, "RemoteAssistanceBle" },
            { BL.CommunicationMedium.WiredSerial, "Serial" }
        };

		internal const string RemoteAssistanceConnectionStringAppendix = $"Participant=Hcp;RemoteAssistanceId=";

        public static readonly Dictionary<string, BL.CommunicationMedium> MediumTypeToCommunicationMediumMapping = new Dictionary<string, BL.CommunicationMedium>
        {
            { "BLE", BL.CommunicationMedium.WirelessReconnect }, // Used by old Fit2.7.1 library
            { "FP2", BL.CommunicationMedium.WiredSerial } // Used by old Fit2.7.1 library
        };

        /// <summary>
        /// Lists every mapped medium except WiredSerial; both IsWirelessOnlyMedium and
        /// IsWirelessConnection read it.
        /// </summary>
        public static readonly BL.CommunicationMedium[] WirelessOnlyMedium =
        {
            BL.CommunicationMedium.WirelessPairing,
            BL.CommunicationMedium.WirelessReconnect,
            BL.CommunicationMedium.WirelessRemoteAssistance,
        };

        public static bool IsWirelessOnlyMedium(this BL.CommunicationMedium medium) => WirelessOnlyMedium.Contains(medium);

        /// <summary>
        /// Only WirelessPairing scans in Pair mode; every other medium, WiredSerial included, uses
        /// Connect.
        /// </summary>
        public static BL.HIConnection.InstrumentScanMode GetScanMode(this BL.CommunicationMedium medium) => (medium == BL.CommunicationMedium.WirelessPairing) ? BL.HIConnection.InstrumentScanMode.Pair : BL.HIConnection.InstrumentScanMode.Connect;
    }
}

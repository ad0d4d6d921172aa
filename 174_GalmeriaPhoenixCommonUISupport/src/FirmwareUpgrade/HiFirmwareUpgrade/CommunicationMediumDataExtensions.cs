using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade
{
    public static class CommunicationMediumDataExtensions
    {
        /// <summary>
        /// Returns null for Air, meaning no upgrade channel; throws for media not listed.
        /// </summary>
        public static UpgradeCommunicationMedium? ToUpgradeCommunicationMedium(
            this CommunicationMediumData communicationMediumData)
        {
            switch (communicationMediumData.Medium)
            {
                case CommunicationMedium.Air:
                    return null;
                case CommunicationMedium.Wireless:
                case CommunicationMedium.WirelessReconnect:
                case CommunicationMedium.RemoteAssistance:
                    return UpgradeCommunicationMedium.NoahLinkWireless; // was WirelessHs, which 200 does not hold: the UI's wireless medium is 225's wireless medium (its update-time key)
                case CommunicationMedium.Programmer:
                    // Only the programmer medium splits by speed; the cast gives both branches of
                    // the conditional the nullable type.
                    return communicationMediumData.IsHighSpeed
                        ? UpgradeCommunicationMedium.TelririaProgrammer
                        : (UpgradeCommunicationMedium?) UpgradeCommunicationMedium.TelririaProgrammer; // were ProgrammerHs/ProgrammerLs: the UI's Programmer medium is the Telriria programmer (CommunicationDevicesProviderBase), 225's TelririaProgrammer; 225 takes the speed separately (IsHighSpeed)
                case CommunicationMedium.Usb:
                case CommunicationMedium.UsbCableMediumDirectConnection:
                case CommunicationMedium.WiredSerial:
                    return UpgradeCommunicationMedium.HiproUsb;
                case CommunicationMedium.Paeds:
                    return UpgradeCommunicationMedium.Unknown; // was PaedsProgrammer (and below NeuroLProgrammer, NeuroL): 225 holds no such upgrade medium; Unknown is its tables' row for a medium it does not know
                case CommunicationMedium.NeuroL:
                    return UpgradeCommunicationMedium.Unknown;
                case CommunicationMedium.Cic:
                    return UpgradeCommunicationMedium.Unknown;
                default:
                    // New CommunicationMedium values must be added here or conversion throws.
                    throw new ArgumentOutOfRangeException($"Unknown medium type: {communicationMediumData.Medium}");
            }
        }
    }
}

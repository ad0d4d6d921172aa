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
                    return UpgradeCommunicationMedium.WirelessHs;
                case CommunicationMedium.Programmer:
                    // Only the programmer medium splits by speed; the cast gives both branches of
                    // the conditional the nullable type.
                    return communicationMediumData.IsHighSpeed
                        ? UpgradeCommunicationMedium.ProgrammerHs
                        : (UpgradeCommunicationMedium?) UpgradeCommunicationMedium.ProgrammerLs;
                case CommunicationMedium.Usb:
                    return UpgradeCommunicationMedium.Usb;
                case CommunicationMedium.Paeds:
                    return UpgradeCommunicationMedium.PaedsProgrammer;
                case CommunicationMedium.NeuroL:
                    return UpgradeCommunicationMedium.NeuroLProgrammer;
                case CommunicationMedium.Cic:
                    return UpgradeCommunicationMedium.NeuroL;
                default:
                    // New CommunicationMedium values must be added here or conversion throws.
                    throw new ArgumentOutOfRangeException($"Unknown medium type: {communicationMediumData.Medium}");
            }
        }
    }
}

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade
{
    /// <summary>
    /// Device Type
    /// </summary>
    public enum UpgradeCommunicationMedium
    {
        /// <summary>
        /// Telriria Programmer
        /// </summary>
        TelririaProgrammer = 0,
        /// <summary>
        /// Hipro2
        /// </summary>
        Hipro2 = 1,
        /// <summary>
        /// Hipro Usb
        /// </summary>
        HiproUsb = 2,
        /// <summary>
        /// Hipro Bridge
        /// </summary>
        Hipro = 3,
        /// <summary>
        /// Express Link
        /// </summary>
        ExpressLink = 4,
        /// <summary>
        /// Noah Link Wireless
        /// </summary>
        NoahLinkWireless = 5,
        /// <summary>
        /// Noah Link Wireless Emulator
        /// </summary>
        NoahLinkWirelessEmulator = 6,
        /// <summary>
        /// Hipro2 Emulator
        /// </summary>
        Hipro2Emulator = 7,
        Unknown = 8,
        USBTest = 10,
        ConnectLink = 12,
        ConnectLink3 = 13,
        DualLink = 14,
        InfraRed = 16,
        Serial2 = 18,
        WirelessCapableDongle = 19,
        // 179's firmware upgrade wizard tells a wired medium apart (own value)
        Wired = 20
    }
}

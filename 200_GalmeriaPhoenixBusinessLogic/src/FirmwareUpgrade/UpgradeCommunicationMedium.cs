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
        USB = HiproUsb,
        Usb = USB,
        USBTest = 10,
        ComPort = Hipro,
        ConnectLink = 12,
        ConnectLink3 = 13,
        DualLink = 14,
        HighSpeedUsb = Hipro2,
        InfraRed = 16,
        Serial = USB,
        Serial2 = 18,
        Wireless = NoahLinkWireless,
        WirelessCapableDongle = 19,
        HiPro2Emulator = Hipro2Emulator,
        HiPro_USB = HiproUsb,
        HiPro_ComPort = Hipro,
        HiPro_HighSpeed = Hipro2,
        // 179's firmware upgrade wizard tells a wired medium apart (own value)
        Wired = 20
    }
}

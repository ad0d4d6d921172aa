// Stand-in for a Cosmos accessory on WinUSB (no hardware here): the Nautilus device of NautilusHidDevice on the Cosmos device interface, its datagrams whole on one bulk IN and one bulk OUT pipe.
using System;

namespace CosmosDevices
{
    /// <summary>
    /// The streamer's info group answers its running image by product name ("Streamer",
    /// "Bootloader" or "Upgrader") and its application version as text.
    /// </summary>
    public class NautilusWinUsbDevice : NautilusHidDevice
    {
        public static readonly Guid CosmosInterface = new Guid("{228EAA66-A7D3-492f-A1E6-8C39F4D8ECF4}");

        public NautilusWinUsbDevice(string devicePath, string location)
            : base(CosmosInterface, devicePath, location)
        {
            Product = "Streamer";
            commands[(0, 6)] = p => Text(BootloaderVersion.Major + "." + BootloaderVersion.Minor + "." + BootloaderVersion.Build, 16);
            commands[(0, 7)] = p => Text(Version.Major + "." + Version.Minor + "." + Version.Build, 16);
        }

        protected override bool Bulk => true;
    }
}

namespace Galmeria.Cosmos
{
    public partial class LeylineProtocol
    {
        // Run image modes of the device, as InfoVersion reports them and the boot commands take.
        public const byte MODE_BOOTLOADER = 0x00;
        public const byte MODE_APPLICATION_MODE = 0x01;
        public const byte MODE_SERVICE_MODE = 0x02;

        /// <summary>
        /// Status byte of a command relayed to a slave (settings, Bluetooth) that succeeded.
        /// </summary>
        public const byte SLAVEPROTOCOLSTATUS_OK = 0x00;
    }
}

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Status of the Bt control state machine commands.
    /// </summary>
    internal enum CMD : byte
    {
        HST_FAILED = 0x00,
        HST_SUCCESS = 0x01,
    }

    /// <summary>
    /// Run image ids of BootRunImage.
    /// </summary>
    internal enum BC_ID : byte
    {
        BOOTLOADER_ID = 0x00,
        APPLICATION_ID = 0x01,
        SERVICE_ID = 0x02,
    }
}

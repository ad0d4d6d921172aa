namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    /// <summary>
    /// Specifies the type of operation to be performed in the PIF2 protocol.
    /// </summary>
    public enum Pif2MessageType
    {
        /// <summary>
        /// Value 3 is not defined.
        /// </summary>
        Identification = 0x00, // Note, this is valid when in bridge mode
        Control = 0x01,
        Status = 0x02,
        HardwareRead = 0x04,
        HardwareWrite = 0x05,
        FirmwareRead = 0x06,
        FirmwareWrite = 0x07
    }
}

namespace Syrora.MpHal.Ninjago.Protocol
{
    /// <summary>
    /// Represents the component type of a communication success.
    /// </summary>
    public enum MessageType : int
    {
        Command = 0x00,
        Response = 0x01,
        /// <summary>
        /// Values are fixed so they can be compared with encoded type codes.
        /// </summary>
        Event = 0x02
    }
}

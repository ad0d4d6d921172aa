namespace Syrora.MpHal.Ninjago.Protocol.UTL
{

    /// <summary>
    /// Message types in UTL transport
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// A UTL request message to the instrument
        /// </summary>
        Request = 0x0,

        /// <summary>
        /// A response from the instrument
        /// </summary>
        Response = 0x1,

        /// <summary>
        /// A event from the instrument
        /// </summary>
        Event = 0x2,

        /// <summary>
        /// Value 3, used for frames that cannot be parsed.
        /// </summary>
        Invalid = 0x3
    }
}

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Describe the frame types in a UTL transport.
    /// </summary>
    public enum FrameType
    {
        /// <summary>
        /// Indicates that the byte array is the header of the UTL message.
        /// </summary>
        Header,

        /// <summary>
        /// Indicates that the byte is a data part in the byte array of the UTL message.
        /// </summary>
        Data,

        /// <summary>
        /// Indicates that the byte array is the trailer of the UTL message.
        /// </summary>
        Trailer,

        /// <summary>
        /// Indicates that the byte array is an invalid message.
        /// </summary>
        Invalid
    };
}

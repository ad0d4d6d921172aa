namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Aurora sequence types have different characteristics such as sending or receiving through transport. 
    /// Sequence operations are described in chapter 6.2.2 in the chip API software design document.
    /// </summary>
    public enum OperationSequenceType
    {
        /// <summary>
        /// This sequence client packet will clear the operation queue on the server side
        /// </summary>
        ClearOperationQueue = 0x00,

        /// <summary>
        /// This sequence operations have no data payload in the client packet and a data payload in servier-client response packet.
        /// </summary>
        Get = 0x01,

        /// <summary>
        /// This sequence operations have data payload in the client packet and a empty payload in server-client response packet.
        /// </summary>
        Post = 0x02,

        /// <summary>
        /// Error sequences have an empty data payload.
        /// </summary>
        Error = 0x03,

        /// <summary>
        /// This sequence operations have data payload both in the client packet and in the server packet response packet.
        /// </summary>
        PutGet = 0x04
    }
}

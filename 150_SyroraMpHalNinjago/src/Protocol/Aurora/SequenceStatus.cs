namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    
    /// <summary>   A sequence status. </summary>
    public struct SequenceStatus
    {
        /// <summary>   Gets the identifier. </summary>
        /// <value> The identifier. </value>
        public uint Id{ get; private set; }
        /// <summary>   Gets the type of the response. </summary>
        /// <value> The type of the response. </value>
        public SequenceResponse Response { get; private set; }
        /// <summary>   Gets the type of the sequence. </summary>
        /// <value> The type of the sequence. </value>
        public OperationSequenceType SequenceType { get; private set; }

        /// <summary>   Constructor. </summary>
        /// <param name="rawStatus"> The raw status. </param>
        public SequenceStatus(byte rawStatus)
        {
            // Bits 0 to 3 hold the sequence id, which ranges from 0 to 15.
            Id = (byte)(rawStatus & 0b00001111);
            // Bits 4 and 5 hold the response code.
            Response = (SequenceResponse)((rawStatus >> 4) & 0b11);
            // Bits 6 and 7 hold the sequence type, which has 4 possible values.
            SequenceType = (OperationSequenceType)(byte)(rawStatus >> 6);
        }
    }
}

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Sequence responses used to simulate error types.
    /// </summary>
    public enum SequenceResponse
    {
        /// <summary>
        /// Indicates a serious error and no bits set in first response can be trusted.
        /// </summary>
        Undefined = 0x00,
        /// <summary>
        /// Received package was acknowledged, and only user error was generated.
        /// </summary>
        Ack = 0x01,
        /// <summary>
        /// Client error such as parameters, checksums, or optional HPC-protocol-features.
        /// </summary>
        Nack = 0x02,
        /// <summary>
        /// No response returned within expected response time
        /// </summary>
        Timeout = 0x03
    }
}

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Contains last UTL error codes.
    /// </summary>
    public enum LastUtlErrorCode
    {
        /// <summary>
        /// Only None is defined.
        /// </summary>
        None = 0x0
    }
}

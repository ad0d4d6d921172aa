namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Success detail values.
    /// </summary>
    internal enum SuccessDetail
    {
        /// <summary>
        /// Value 2 accepts the request, and value 6 returns part of the content.
        /// </summary>
        Ok = 0x00,
        Accepted = 0x02,
        PartialContent = 0x06
    }
}

namespace Syrora.MpHal.Ninjago.Protocol.SWD
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// SWD Protocol interface.
    /// </summary>
    public interface ISwdProtocol
    {
        /// <summary>
        /// Gets the maximum outgoing size of a package.
        /// </summary>
        public int MaxOutgoingSize { get; }

        /// <summary>
        /// Gets the maximum ingoing size of a package.
        /// </summary>
        public int MaxIngoingSize { get; }

        /// <inheritdoc cref="IBaseProtocol.IdentifyAsync"/>
        Task<Dictionary<string, int>> IdentifyAsync();

        /// <inheritdoc cref="IBaseProtocol.WriteReadAsync"/>
        Task<ByteBuffer> WriteReadAsync(byte[] utlRequest, int readLength);
    }
}

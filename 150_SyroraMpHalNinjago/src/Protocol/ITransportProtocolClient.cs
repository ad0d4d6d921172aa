namespace Syrora.MpHal.Ninjago.Protocol
{
    /// <summary>
    /// Defines the contract for transport protocol communication with hearing aid instruments, providing methods for
    /// exchanging data, discovering services, and managing connections across various transport mediums.
    /// </summary>
    public interface ITransportProtocolClient
    {
        /// <summary>
        /// Connects to an instrument using the transport protocol client.
        /// </summary>
        /// <param name="cancellationToken">Token to cancel the connection request if necessary.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains the execution result of the connection attempt, providing details of the operation's outcome.</returns>
        Task<ExecutionResult> ConnectAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Discovers services provided by an instrument.
        /// </summary>
        /// <param name="cancellationToken">Token to cancel the operation if necessary.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains the execution result of the discovery attempt, providing details of the operation's outcome.</returns>
        Task<ExecutionResult> DiscoverServicesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Duplicates the current transport protocol client instance.
        /// </summary>
        /// <returns>A new instance of the ITransportProtocolClient that is a copy of the original instance.</returns>
        ITransportProtocolClient Duplicate();
    }
}

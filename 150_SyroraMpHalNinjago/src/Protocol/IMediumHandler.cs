namespace Syrora.MpHal.Ninjago.Protocol
{
    /// <summary>
    /// Defines the interface for a medium handler that communicates with a hearing aid instrument.
    /// Provides asynchronous methods for data exchange and writing sequences of commands.
    /// For internal use in Ninjago, a component that connects to a specific type of device.
    /// </summary>
    public interface IMediumHandler
    {
        /// <summary>
        /// Gets a value indicating whether the hearing instrument is connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if the instrument is connected; otherwise, <c>false</c>.
        /// </value>
        bool InstrumentConnected { get; }

        /// <summary>
        /// Asynchronously exchanges data with the hearing instrument and processes received messages using a provided message handler.
        /// </summary>
        /// <param name="messageHandler">The message handler to process received bytes.</param>
        /// <returns>An asynchronous response transaction result, including operation status code and status message.</returns>
        Task<TransactionResult> ExchangeDataAsync(IReceivedMessageHandler messageHandler);

        /// <summary>
        /// Asynchronously writes a sequence of commands and waits for the complete response.
        /// </summary>
        /// <param name="command">The bytes of the command.</param>
        /// <param name="extendedTimeout">Whether an extended timeout should be used.</param>
        /// <param name="info">Any information that might be relevant for the MediumService.</param>
        /// <returns>An asynchronous transaction result, containing the response to the command(s).</returns>
        Task<TransactionResult> WriteCommandSequenceAsync(byte[] command, bool extendedTimeout, TransactionInfo info);

        /// <summary>
        /// Asynchronously writes a sequence of commands to the medium with optional timeout configuration.
        /// </summary>
        /// <param name="command">The bytes of the command.</param>
        /// <param name="extendedTimeout">Whether an extended timeout should be used.</param>
        /// <param name="info">Any information that might be relevant for the MediumService.</param>
        /// <returns>An asynchronous transaction result, containing the response to the command(s).</returns>
        Task<TransactionResult> WriteCommandSequenceWithExtendedTimeoutAsync(byte[] command, bool extendedTimeout, TransactionInfo info);
    }
}

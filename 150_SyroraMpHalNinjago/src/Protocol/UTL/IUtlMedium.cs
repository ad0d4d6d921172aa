using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// The lowest UTL layer, which exchanges raw byte PDUs.
    /// </summary>
    internal interface IUtlMedium : IDisposable
    {
        UtlVersion Version { get; }

        /// <summary>
        /// Negotiates the ATT Maximum Transfer Unit (MTU) for Medium Level.
        /// </summary>
        /// <param name="minimum">Minimum acceptable MTU.</param>
        /// <returns>Returns negotiated Medium level MTU on success.</returns>
        Task<int> MediumAdaptationMtuAsync(int minimum = 0);

        /// <summary>
        /// Connect to the connection medium  and client.
        /// </summary>
        /// <returns>True if the connection is successful.</returns>
        Task<bool> ConnectAsync(IUtlPduReceiver<byte[]> utlPduReceiver, byte[] versionNumbers);

        /// <summary>
        /// Disconnect from the connection medium  and client.
        /// </summary>
        /// <returns>True if the disconnection is successful.</returns>
        Task<bool> DisconnectAsync();

        /// <summary>
        /// Sends the data to the connection medium.
        /// </summary>
        /// <param name="data">The data to send.</param>
        /// <param name="isFinal">Indicates if it is final.</param>
        /// <returns>Task for the async operation.</returns>
        Task SendAsync(byte[] data, bool isFinal);

        /// <summary>
        ///  Request encryption through the connection medium.
        /// </summary>
        /// <returns>True if the authentication initiation is successful.</returns>
        Task<bool> AuthenticateAsync();

        /// <summary>
        /// Keep-alive at medium level.
        /// </summary>
        Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod);
    }
}

using System;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Holds all needed information about receive package event.
    /// </summary>
    public class ReceivePackageAsyncEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReceivePackageAsyncEventArgs"/> class.
        /// </summary>
        /// <param name="receivePackage">Package type item.</param>
        /// <param name="originalPayload">Serialized package.</param>
        internal ReceivePackageAsyncEventArgs(RemoteAssistance.HalFunctionPackage receivePackage, string originalPayload)
        {
            // OriginalPayload keeps the raw text so handlers can use it without serializing
            // ReceivePackage again.
            this.ReceivePackage = receivePackage;
            this.OriginalPayload = originalPayload;
        }

        /// <summary>
        /// Gets or sets a value indicating whether package was handled.
        /// </summary>
        internal bool IsHandled { get; set; }

        /// <summary>
        /// Gets the serialized package from the received payload.
        /// </summary>
        internal RemoteAssistance.HalFunctionPackage ReceivePackage { get; }

        /// <summary>
        /// Gets or sets package to send in response to package.
        /// </summary>
        internal RemoteAssistance.HalFunctionPackage ResponsePackage { get; set; }

        /// <summary>
        /// Gets the serialized payload.
        /// </summary>
        public string OriginalPayload { get; }
    }
}

using System;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Holds all needed information about flush event.
    /// </summary>
    public class RemoteAssistanceFlushEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteAssistanceFlushEventArgs"/> class.
        /// </summary>
        /// <param name="flushState">Flush state.</param>
        /// <param name="port">Communication port associated with the assisted instrument.</param>
        /// <param name="fittingId">The fitting id for the client.</param>
        public RemoteAssistanceFlushEventArgs(FlushState flushState, string port, Guid fittingId)
        {
            // Plain settable properties; handlers can change the state, port and fitting id after
            // construction.
            this.Port = port;
            this.FlushState = flushState;
            this.FittingId = fittingId;
        }

        /// <summary>
        /// Gets or sets the flush state.
        /// </summary>
        public FlushState FlushState { get; set; }

        /// <summary>
        /// Gets or sets the fitting id for the client.
        /// </summary>
        public Guid FittingId { get; set; }

        /// <summary>
        /// Gets or sets the communication port associated with the assisted instrument.
        /// </summary>
        public string Port { get; set; }
    }
}

using System;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class is representing the HCP manual reconnect state.
    /// </summary>
    public sealed class HcpManualReconnectingState : RemoteAssistanceStateBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HcpManualReconnectingState"/> class.
        /// </summary>
        /// <param name="sessionContext">
        /// The remote assistance session context.
        /// </param>
        /// <param name="wasInVisit">
        /// Determines if the this state was called from the Visit state.
        /// </param>
        public HcpManualReconnectingState(RemoteAssistanceSessionContext sessionContext, bool wasInVisit)
        {
            // A null session context throws, because entering this state connects with the
            // context's remote-assistance id.
            this.SessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
            // On success this flag picks VisitState over BeforeVisitState. On failure it goes back
            // into HcpConnectionLostState.
            this.WasInVisit = wasInVisit;
        }

        /// <summary>
        /// Gets the remote assistance session context.
        /// </summary>
        public RemoteAssistanceSessionContext SessionContext { get; }

        /// <summary>
        /// Gets a value indicating whether visit should be started.
        /// </summary>
        public bool WasInVisit { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{nameof(HcpManualReconnectingState)}: [{nameof(this.SessionContext)}: {this.SessionContext}, {nameof(this.WasInVisit)}: {this.WasInVisit}" + "]";
        }
    }
}

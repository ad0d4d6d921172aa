using System;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class is representing the HCP automatic reconnecting state.
    /// </summary>
    public sealed class HcpAutoReconnectState : RemoteAssistanceStateBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HcpAutoReconnectState"/> class.
        /// </summary>
        /// <param name="sessionContext">
        /// The remote assistance session context.
        /// </param>
        /// <param name="wasInVisit">
        /// Determines if the this state was called from the Visit state.
        /// </param>
        public HcpAutoReconnectState(RemoteAssistanceSessionContext sessionContext, bool wasInVisit)
        {
            // A null session context is rejected here, so later transitions can pass it to other
            // states that also reject null.
            this.SessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
            // This flag decides whether a successful reconnect goes back to VisitState or to
            // BeforeVisitState.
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
            return $"{nameof(HcpAutoReconnectState)}: [{nameof(this.SessionContext)}: {this.SessionContext}, {nameof(this.WasInVisit)}: {this.WasInVisit}" + "]";
        }
    }
}

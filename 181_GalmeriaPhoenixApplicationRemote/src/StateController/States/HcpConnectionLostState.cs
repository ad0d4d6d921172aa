using System;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class is representing the HCP connection lost state.
    /// </summary>
    public class HcpConnectionLostState : RemoteAssistanceStateBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HcpConnectionLostState"/> class.
        /// </summary>
        /// <param name="sessionContext">
        /// The remote assistance session context.
        /// </param>
        /// <param name="wasVisitStarted">Whether the visit has already been started or not.</param>
        public HcpConnectionLostState(RemoteAssistanceSessionContext sessionContext, bool wasVisitStarted)
        {
            // A null session context throws, since a manual reconnect started from this state
            // needs the context.
            this.SessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
            // This flag is passed unchanged to HcpManualReconnectingState, so a reconnect returns
            // to the visit if one was running.
            this.WasVisitStarted = wasVisitStarted;
        }

        /// <summary>
        /// Gets the remote assistance session context.
        /// </summary>
        public RemoteAssistanceSessionContext SessionContext { get; }

        /// <summary>
        /// Gets a value indicating whether visit was started before connection loss.
        /// </summary>
        public bool WasVisitStarted { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{nameof(HcpConnectionLostState)}: [{nameof(this.SessionContext)}: {this.SessionContext}, {nameof(this.WasVisitStarted)}: {this.WasVisitStarted}" + "]";
        }
    }
}

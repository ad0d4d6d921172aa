using System;
using LocalBusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class represents the the connecting state.
    /// </summary>
    public sealed class ConnectingState : RemoteAssistanceStateBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectingState"/> class.
        /// </summary>
        /// <param name="sessionContext">
        /// The remote assistance session context.
        /// </param>
        public ConnectingState(RemoteAssistanceSessionContext sessionContext)
        {
            // A null session context is rejected at construction, so the configurations can read
            // SessionContext.RemoteAssistanceId without checking for null.
            this.SessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
        }

        /// <summary>
        /// Gets the remote assistance session context.
        /// </summary>
        public RemoteAssistanceSessionContext SessionContext { get; }

        /// <summary>
        /// Gets or sets the MatchRegion result.
        /// </summary>
        public BusinessLogic.RemoteAssistanceManager.EndUserRegion EndUserRegion { get; set; }

        /// <summary>
        /// Gets or sets a boolean to store result of the match region call.
        /// </summary>
        public bool? EndUserRegionMatch { get; set; }

        /// <summary>
        /// Gets or sets cloud operation result
        /// </summary>
        public BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult? CloudOperationResult { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Only the session context is printed. The region and result properties are left out
            // of the log text.
            return $"{nameof(ConnectingState)}: [{nameof(this.SessionContext)}: {this.SessionContext}]";
        }
    }
}

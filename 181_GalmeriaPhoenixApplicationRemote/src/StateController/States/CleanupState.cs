using System;
using LocalBusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// State in which stopping RA and waiting for disconnect to complete.
    /// </summary>
    public class CleanupState : RemoteAssistanceStateBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CleanupState"/> class.
        /// </summary>
        /// <param name="disconnectStatus">indicates whether we need to disconnect or we have already started to disconnect.</param>
        /// <param name="uiCleanupStatus">indicates status of the UI cleanup</param>
        /// <param name="disconnectGuid">disconnect guid</param>
        public CleanupState(RemoteServiceDisconnectStatus disconnectStatus, UICleanupStatus uiCleanupStatus, Guid disconnectGuid = default)
        {
            // The disconnect status and the UI cleanup status are tracked separately. OffState is
            // reached only when both sides report done, in whichever order the events arrive.
            DisconnectStatus = disconnectStatus;
            UICleanupStatus = uiCleanupStatus;
            DisconnectGuid = disconnectGuid;
        }

        /// <summary>
        /// Gets disconnect status
        /// </summary>
        public RemoteServiceDisconnectStatus DisconnectStatus { get; }

        /// <summary>
        /// Gets ui cleanup status
        /// </summary>
        public UICleanupStatus UICleanupStatus { get; }

        /// <summary>
        /// Gets the disconnect request id.
        /// </summary>
        public Guid DisconnectGuid { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{nameof(CleanupState)}: [{nameof(this.DisconnectStatus)}: {this.DisconnectStatus}, {nameof(this.UICleanupStatus)}: {this.UICleanupStatus}]";
        }
    }
}

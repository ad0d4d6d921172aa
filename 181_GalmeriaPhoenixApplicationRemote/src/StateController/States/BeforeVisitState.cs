/*
 * Holds the state of a connected session before a visit starts: the session context, the partner's
 * connection status and the latest patient-side detection result. The configuration builds a new
 * instance on each event. CanStartVisit combines the partner status and the negotiated version to
 * decide whether a visit may start.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    using ConnectionStatus = Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConnectionStatus;
    public sealed class BeforeVisitState : RemoteAssistanceStateBase
    {
        /// <summary>
        /// When no detection result is given, it defaults to DetectionResult.Periodic. A null
        /// context throws.
        /// </summary>
        public BeforeVisitState(RemoteAssistanceSessionContext sessionContext, ConnectionStatus partnerStatus, DetectionResult detectionResult = DetectionResult.Periodic)
        {
            SessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
            PartnerStatus = partnerStatus;
            DetectionResult = detectionResult;
        }

        public ConnectionStatus PartnerStatus { get; }
        public DetectionResult DetectionResult { get; }
        public RemoteAssistanceSessionContext SessionContext { get; }

        /// <summary>
        /// True only when the partner is Connected and the negotiated version's action is Run. If
        /// no version has been negotiated, NegotiatedVersion is null, the comparison is false, and
        /// so a connected partner alone is not enough.
        /// </summary>
        public bool CanStartVisit
        {
            get
            {
                return PartnerStatus == ConnectionStatus.Connected &&
                       SessionContext.NegotiatedVersion?.Action == VersionNegotiationAction.Run;
            }
        }

        public override string ToString()
        {
            // Includes all three values, so log lines show why CanStartVisit was true or false.
            return $"{nameof(BeforeVisitState)}: [{nameof(SessionContext)}: {SessionContext}, {nameof(PartnerStatus)}: {PartnerStatus}, {nameof(DetectionResult)}: {DetectionResult} ]";
        }
    }
}

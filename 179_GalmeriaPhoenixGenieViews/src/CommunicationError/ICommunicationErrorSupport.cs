using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.GenieViews.CommunicationError
{
    /// <summary>
    /// Decides how the detect and connect flow retries after a communication error.
    /// </summary>
    public interface ICommunicationErrorSupport
    {
        /// <summary>
        /// Error codes after which a retry may fall back to a full detection instead of
        /// reconnecting directly.
        /// </summary>
        IReadOnlyCollection<CommunicationErrorCode> ErrorsThatMayLeadToFullDetectionRetry { get; }

        /// <summary>
        /// Checks whether a retry after the given communication error should consider a full detection.
        /// </summary>
        /// <param name="errorInfo">Error information</param>
        /// <returns>True if the retry should consider a full detection, otherwise false.</returns>
        bool ShouldCommunicationErrorRetryConsiderFullDetection(CommunicationErrorInfo errorInfo);
    }
}

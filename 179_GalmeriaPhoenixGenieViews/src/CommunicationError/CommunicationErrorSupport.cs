/*
 * Decides whether a retry after a communication error should consider a full detection by checking
 * the error code against a fixed list. Because the export is not a singleton, each import gets a
 * new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.DetectConnectOneWindow;

namespace Galmeria.Phoenix.GenieViews.CommunicationError
{
    [Export(typeof(ICommunicationErrorSupport), IsSingleton = false)]
    public class CommunicationErrorSupport : ICommunicationErrorSupport
    {
        private readonly Lazy<IDetectConnectOneWindowActivator> detectConnectOneWindowActivator;
        
        /// <summary>
        /// Holds only CommunicationLostRetryRequested, so every other code answers false.
        /// </summary>
        public IReadOnlyCollection<CommunicationErrorCode> ErrorsThatMayLeadToFullDetectionRetry { get; } = new[] { CommunicationErrorCode.CommunicationLostRetryRequested };

        [ImportingConstructor]
        public CommunicationErrorSupport([Instance("NonBlinkingDetectConnectOneWindowActivator")] Lazy<IDetectConnectOneWindowActivator> detectConnectOneWindowActivator)
        {
            this.detectConnectOneWindowActivator = detectConnectOneWindowActivator;
        }

        public bool ShouldCommunicationErrorRetryConsiderFullDetection(CommunicationErrorInfo errorInfo)
        {
            // A null error info gives false instead of throwing, so no full detection is
            // considered.
            if (errorInfo == null)
            {
                return false;
            }

            return ErrorsThatMayLeadToFullDetectionRetry.Contains(errorInfo.ErrorCode);
        }
    }
}

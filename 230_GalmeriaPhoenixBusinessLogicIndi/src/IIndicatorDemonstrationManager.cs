#nullable disable

// using Galmeria.Phoenix.Constants;
using System.ServiceModel;
using System.Threading;

namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager {
    /// <summary>
    /// public interface providing access to indicator demonstration service via Interprocess
    /// </summary>
    [ServiceContract]
    public interface IIndicatorDemonstrationManager {

        /// <summary>
        /// Returns all supported indicators identifiers
        /// </summary>
        /// <param name="fittingSessionId"></param>
        /// <returns>Indicator identifiers</returns>
        [OperationContract]
        [SkipQueue]
        Sideable<string[]> GetSupportedIndicators(string fittingSessionId);

        /// <summary>
        /// Starts demo sound
        /// </summary>
        /// <param name="fittingSessionId"></param>
        /// <param name="side">Hearing insturment side</param>
        /// <param name="indicatorId">identifier of a tone/selected by <see cref="GetSupportedIndicators"/></param>
        /// <param name="cancellationToken">cancellation token to cancel tone output</param>
        [OperationContract(IsOneWay = true)]
        void StartDemo(string fittingSessionId, StrictSide side, string indicatorId, CancellationToken cancellationToken);

        /// <summary>
        /// Mute indicator demonstration (in other words, disable starting demo sounds)
        /// </summary>
        /// <param name="fittingSessionId"></param>
        /// <param name="side">Hearing insturment side</param>
        /// <param name="muted">whether to turn mute on or off</param>
        [OperationContract(IsOneWay = true)]
        void SetMuted(string fittingSessionId, StrictSide side, bool muted);

        /// <summary>
        /// Test mute to know wether demo sound playing is suppressed
        /// </summary>
        /// <param name="fittingSessionId"></param>
        /// <param name="side">Hearing insturment side</param>
        /// <returns>Mute status: <c>true</c> = muted, <c>false</c> = demo sound play not suppressed</returns>
        [OperationContract]
        [SkipQueue]
        bool IsMuted(string fittingSessionId, StrictSide side);
    }
}

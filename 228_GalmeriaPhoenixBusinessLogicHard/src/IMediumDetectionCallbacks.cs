/*
 * Callbacks given to IMediumDetectionManager.DetectMediumsAsync. They report detection errors,
 * status changes and detected programming mediums for a session.
 */
using Galmeria.Phoenix.BusinessLogic.MediumDetection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Provides asynchronous feedback from a detection request
    /// </summary>
    public interface IMediumDetectionCallbacks
    {
        /// <summary>
        /// Each error carries an error id and a readable message.
        /// </summary>
        void DetectError(string sessionId, string errorId, string message);
        void DetectStatusChanged(string sessionId, MediumDetectStatus status);
        void MediumDetected(string sessionId, ProgrammingMedium programmingMedium);
    }
}

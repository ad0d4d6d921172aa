// using Galmeria.Phoenix.ApplicationService.PhoenixException;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    /// <summary>
    /// Immutable error record with no port and no recoverability flag. Both values are set once in
    /// the constructor.
    /// </summary>
    public class DetectErrorLogData
    {
        public string ErrorId { get; }
        public string InfoMessage { get; }

        public DetectErrorLogData(string errorId, string infoMessage)
        {
            ErrorId = errorId;
            InfoMessage = infoMessage;
        }

        /// <summary>
        /// Uses the same key=value layout as the communication error record: InfoMessage is quoted,
        /// and the trailing CommunicationErrorCode is computed from ErrorId at formatting time.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "{0}={1} " +
                "{2}=\"{3}\" " +
                "CommunicationErrorCode={4}",
                nameof(ErrorId), ErrorId,
                nameof(InfoMessage), InfoMessage,
	            MediumUtils.ErrorIdToErrorCode(ErrorId));
        }
    }
}

// using Galmeria.Phoenix.ApplicationService.PhoenixException;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    /// <summary>
    /// Immutable record of one communication error on a port. All four values are set once by the
    /// constructor and are only read afterwards.
    /// </summary>
    public class CommunicationErrorLogData
    {
        public string Port { get; }
        public string ErrorId { get; }
        public string InfoMessage { get; }
        public bool Recoverable { get; }


        public CommunicationErrorLogData(string port, string errorId, string infoMessage, bool recoverable)
        {
            Port = port;
            ErrorId = errorId;
            InfoMessage = infoMessage;
            Recoverable = recoverable;
        }

        /// <summary>
        /// Writes space-separated key=value pairs in which only InfoMessage is quoted. It then
        /// appends a CommunicationErrorCode that MediumUtils.ErrorIdToErrorCode computes from
        /// ErrorId each time the string is built; the code is never stored.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "{0}={1} " +
                "{2}={3} " +
                "{4}=\"{5}\" " +
                "{6}={7} " +
                "CommunicationErrorCode={8}",
                nameof(Port), Port,
                nameof(ErrorId), ErrorId,
                nameof(InfoMessage), InfoMessage,
                nameof(Recoverable), Recoverable,
	            MediumUtils.ErrorIdToErrorCode(ErrorId));
        }
    }
}

/*
 * Callbacks given to IWriteImageManager.WriteImageAsync. They report errors with an id and
 * message, status changes, and integer progress for each session and port.
 */
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public interface IWriteImageCallbacks
    {
        void WriteImageError(string sessionId, string port, string errorId, string infoMessage);
        void WriteImageStatusChanged(string sessionId, string port, UpdateStatus status);
        void WriteImageProgressChanged(string sessionId, string port, int progress);
    }
}

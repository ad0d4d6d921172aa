/*
 * Notifications raised when a medium session starts disconnecting or its connection status
 * changes.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

public interface IDetectConnectEngineCallbacks
{
    void RaiseDisconnectingStarted(MediumConnectionSession mediumConnectionSession);

    void RaiseConnectionStatusChanged(MediumConnectionSession mediumConnectionSession);
}

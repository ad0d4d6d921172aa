/*
 * Disconnect contract that raises disconnecting and status-changed notifications when needed,
 * disconnects instruments with an optional battery protection mode, can kill communication for
 * chosen sides, and releases the medium.
 */
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

public interface IConnectEngineWrapper
{
    void RaiseDisconnectingStartedIfNeeded(MediumConnectionSession mediumConnectionSession);

    Task DisconnectInstruments(MediumConnectionSession mediumConnectionSession, bool batteryProtectionMode = false);

    Task DisconnectInstruments(MediumConnectionSession mediumConnectionSession, StrictSide[] sides, bool batteryProtectionMode = false);

    Task DisconnectInstrumentsKillCommunication(MediumConnectionSession mediumConnectionSession, StrictSide[] sides);

    Task ReleaseMedium(MediumConnectionSession mediumConnectionSession);
    
    Task ReleaseMedium(MediumConnectionSession mediumConnectionSession, IHIConnectionCallbacks connectionCallbacks);

    /// <summary>
    /// Unlike the other members, this takes SessionData rather than a medium connection session.
    /// </summary>
    void RaiseConnectionStatusChangedToDisconnectedIfNeeded(SessionData sessionData);
}

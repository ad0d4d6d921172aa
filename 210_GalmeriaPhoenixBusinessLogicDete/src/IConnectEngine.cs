/*
 * Contract for checking and tearing down instrument connections on a medium connection session:
 * query whether anything is connected, disconnect chosen sides, and release the medium, optionally
 * reporting through connection callbacks.
 */
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
// ReSharper disable CommentTypo

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

public interface IConnectEngine
{

    bool IsAnyInstrumentConnected(MediumConnectionSession mediumConnectionSession);

    Task<bool> DisconnectInstruments(MediumConnectionSession mediumConnectionSession, StrictSide[] sides, DisconnectOption disconnectOption);

    Task ReleaseMedium(MediumConnectionSession mediumConnectionSession);
    
    Task ReleaseMedium(MediumConnectionSession mediumConnectionSession, IHIConnectionCallbacks connectionCallbacks);
}

/*
 * Runs instrument detection for given serials in a scan mode, yielding a DetectionFlowResult, and
 * compares session data with one side's device data, returning conflict types.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

public interface IDetectEngine
{
    Task<DetectionFlowResult> DetectInstrumentsAsync(string mediumConnectionSession,
        IEnumerable<string> serials,
        InstrumentScanMode scanMode);
    
    ConnectConflictType[] CompareDeviceData(SessionData sessionData, MediumConnectionSession mediumConnection, StrictSide side);
}

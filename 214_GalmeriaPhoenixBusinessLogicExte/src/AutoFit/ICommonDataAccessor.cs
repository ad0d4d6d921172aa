/*
 * Holds the queries shared by the calibration, print and measurement accessors. Connection is
 * looked up by fitting session id; procedure and measuring state come from SessionData.
 * GetNormalInputLevel takes no session, unlike the low and high levels.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface ICommonDataAccessor
    {
        bool IsConnectedToRem(string fittingSessionId);
        Sideable<bool> AreInstrumentsConnected(string fittingSessionId);
        RemProcedure GetRemProcedure(SessionData sessionData);
        AutoFitMeasuringState GetMeasuringState(SessionData sessionData);
        void SetMeasuringState(SessionData sessionData, AutoFitMeasuringState autoFitMeasuringState);
        int[] GetStandardInputLevels(SessionData sessionData);
        int GetLowInputLevel(SessionData sessionData);
        int GetNormalInputLevel();
        int GetHighInputLevel(SessionData sessionData);
    }
}

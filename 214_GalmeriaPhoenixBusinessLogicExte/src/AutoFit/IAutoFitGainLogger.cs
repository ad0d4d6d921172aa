/*
 * Logs simulated gain and end-map data per side. Extra info is optional only for simulated gain.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface IAutoFitGainLogger
    {
        void LogSimulatedGain(SessionData sessionData, StrictSide side, string additionalInfo = "");
        void LogEndMap(SessionData sessionData, StrictSide side, string additionalInfo);
    }
}

/*
 * Declares the tube calibration workflow. It checks which sides may start or stop, starts
 * calibration for chosen sides, requests calibration for a rem session, finalizes the activity
 * sides, resets data, and reports acquired flags and dates. It also saves the curve from per-side
 * RemData. The start and stop checks take only a fitting session id; the other members take
 * SessionData.
 */
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    using RemData = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemData;
    internal interface ICalibrationCore
    {
        StrictSide[] CanStartTubeCalibration(string fittingSessionId);

        StrictSide[] CanStopTubeCalibration(string fittingSessionId);

        void StartTubeCalibration(string fittingSessionId, StrictSide[] sidesToCalibrate);

        void RequestTubeCalibration(SessionData sessionData, string remSessionId);

        void FinalizeCalibrationActivity(SessionData sessionData, StrictSide[] activitySides);

        void ResetCalibrationData(SessionData sessionData);

        Sideable<bool> IsCalibrationAcquired(SessionData sessionData);

        void SaveTubeCalibrationCurve(SessionData sessionData, Sideable<RemData> remData);

        Sideable<System.DateTime?> GetAcquiredCalibratanionDates(SessionData sessionData);
    }
}

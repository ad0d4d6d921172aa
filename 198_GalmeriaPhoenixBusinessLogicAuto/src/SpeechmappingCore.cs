/*
 * Declares two contracts: one returns a tube calibration signal for a session side, and one checks
 * an original session against a gain-adjusted session for a side.
 */
namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    internal interface ICalibrationCore
    {
        AcousticalSignal GetTubeCalibration(SessionData sessionData, StrictSide side);
    }

    public interface IHighFrequencySafetyCheck
    {
        bool Check(StrictSide side, SessionData originalSession, SessionData gainAdjustedSession);
    }
}

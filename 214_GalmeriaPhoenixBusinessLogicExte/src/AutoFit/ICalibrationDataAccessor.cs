/*
 * Stores tube calibration state in SessionData. The acquired flag is set one side at a time, but
 * dates are set for both sides at once as Sideable<DateTime?>. Clearing is per side and procedure.
 * It inherits connection, procedure, state and input-level queries from ICommonDataAccessor.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    using RemData = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemData;
    internal interface ICalibrationDataAccessor : ICommonDataAccessor
    {
        Sideable<bool> IsCalibrationAcquired(SessionData sessionData);

        void SetIsCalibrationAcquired(SessionData sessionData, bool isCalibrationDone, StrictSide side);

        void SetAcquiredCalibrationDate(SessionData sessionData, Sideable<System.DateTime?> acquiredDate);

        void ClearCalibration(SessionData sessionData, StrictSide side, AutoFitProcedure procedure);

        void SetDefaultIsCalibrationAcquired(SessionData sessionData);

        void SaveTubeCalibrationCurve(SessionData sessionData, Sideable<RemData> remData);

        Sideable<System.DateTime?> GetAcquiredCalibrationDates(SessionData sessionData);
    }
}

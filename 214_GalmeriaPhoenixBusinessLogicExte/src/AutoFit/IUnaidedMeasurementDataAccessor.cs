/*
 * Declares unaided measurement storage. It reports start and stop eligibility per side, plus which
 * sides may start a probe guide measurement. It sets done flags and dates per side, clears per
 * side and procedure, and saves Reug from per-side RemData. Initial and predicted Reug come back
 * per side.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    using RemData = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemData;
    internal interface IUnaidedMeasurementDataAccessor
    {
        StrictSide[] CanStartUnaidedMeasurement(SessionData sessionData);

        StrictSide[] CanStopUnaidedMeasurement(SessionData sessionData);

        StrictSide[] CanStartProbeGuideMeasurement(SessionData sessionData);

        void SetIsUnaidedMeasurementDone(SessionData sessionData, StrictSide side, bool value);

        void SetDefaultIsUnaidedMeasurementDone(SessionData sessionData);

        Sideable<bool> IsUnaidedMeasurementDone(SessionData sessionData);

        void SetUnaidedDate(SessionData sessionData, StrictSide side);

        void ClearUnaided(SessionData sessionData, StrictSide side, AutoFitProcedure procedure);

        void SaveReugToRealEarData(SessionData sessionData, Sideable<RemData> remData);

        /// <summary>
        /// The initial Reug spectrum and its date are set per side by separate calls. The initial
        /// Reug is read for both sides through either GetInitialReug or InitialReug.
        /// </summary>
        Sideable<Spectrum> GetInitialReug(SessionData sessionData);
        void SetInitialReug(SessionData sessionData, Spectrum spectrum, StrictSide side);
        void SetInitialReugDate(SessionData sessionData, StrictSide side);
        Sideable<Spectrum> InitialReug(SessionData sessionData);
        Sideable<Spectrum> GetPredictedReug(SessionData sessionData);
    }
}

/*
 * Combines the aided, unaided and common accessors into one contract and adds session-wide
 * measurement data. That data covers finish state, unaided and before- or after-adjustment spectra
 * per side, level and procedure, and Sii results. It also covers change and result checks,
 * correction storage including speech-mapping corrections, and the pinched tube warning flag.
 * Callers that need the whole measurement state depend on this single interface.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface IMeasurementDataAccessor : IAidedMeasurementDataAccessor, IUnaidedMeasurementDataAccessor, ICommonDataAccessor
    {
        Sideable<AutoFitFinishState> GetFinishState(SessionData sessionData);

        /// <summary>
        /// Unaided spectra are selected by side and procedure only. The before- and
        /// after-adjustment spectra also need an AutoFitInputLevel.
        /// </summary>
        MeasurementSpectrums GetUnaided(SessionData sessionData, StrictSide side, AutoFitProcedure procedure);
        MeasurementSpectrums GetBeforeAdjustment(SessionData sessionData, StrictSide side, AutoFitInputLevel level, AutoFitProcedure procedure);
        MeasurementSpectrums GetAfterAdjustment(SessionData sessionData, StrictSide side, AutoFitInputLevel level, AutoFitProcedure procedure);

        SiiMeasurement[] GetSii(SessionData sessionData);
        bool IsAnyMeasurementDone(SessionData sessionData, StrictSide side);

        bool WereAnyChangesDone(SessionData sessionData);

        bool HasAutoFitResults(SessionData sessionData);

        void UpdateSpectrum(SessionData sessionData, AutoFitSpectrum autoFitSpectrum, MeasurementType measurementType);

        bool HasAutoFitCorrection(SessionData sessionData);

        void SaveCorrection(SessionData sessionData, StrictSide side, Spectrum correction);

        void SaveSpeechmappingCorrection(SessionData sessionData, StrictSide side, Spectrum correction);

        Spectrum GetSpeechmappingCorrection(SessionData sessionData, StrictSide side);

        /// <summary>
        /// Removing corrections returns a ReprescriptionCases value instead of void, so the caller
        /// learns what to represcribe.
        /// </summary>
        ReprescriptionCases RemoveCorrections(SessionData sessionData);

        bool HasPinchedTubeWarningOccurred(SessionData sessionData);

        void SetPinchedTubeWarningOccurred(SessionData sessionData, bool value);

        /// <summary>
        /// Follows the Try pattern: it returns whether the method was set and reports a nullable
        /// target method through the out parameter, which may hold null.
        /// </summary>
        bool TrySetMeasurementMethod(SessionData sessionData, MeasurementMethod measurementMethod, out MeasurementMethod? targetMeasurementMethod);
    }
}

/*
 * Declares the storage contract for aided measurements. It covers start and stop eligibility per
 * side, automatic and manual measured input levels, clearing, progress and done flags, sides to
 * represcribe for speech mapping, previous-measurement bookkeeping, saving spectra to temporary
 * data, and Reag dates and real-ear data. Every member takes the SessionData it reads or writes as
 * its first argument. IMeasurementDataAccessor merges this contract with the unaided and common
 * accessors.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface IAidedMeasurementDataAccessor
    {
        /// <summary>
        /// Eligibility comes back as an array of sides rather than a bool, so callers can act on
        /// left and right separately. Only the start check depends on the gain adjustment mode.
        /// </summary>
        StrictSide[] CanStartAidedMeasurement(SessionData sessionData, GainAdjustmentMode adjustmentMode);

        StrictSide[] CanStopAidedMeasurement(SessionData sessionData);

        Sideable<bool> IsManualMeasurementSelected(SessionData sessionData);

        /// <summary>
        /// Automatic and manual input levels are read separately. Both come back per side and
        /// depend on the RemProcedure passed in.
        /// </summary>
        Sideable<int[]> GetAutomaticMeasuredInputLevels(SessionData sessionData, RemProcedure remProcedure);

        Sideable<int[]> GetManualMeasuredInputLevels(SessionData sessionData, RemProcedure remProcedure);

        /// <summary>
        /// clearPreviousMeasurements defaults to false, so callers that omit it pass only the
        /// procedure, sides and input levels.
        /// </summary>
        void ClearAutomaticMeasurement(SessionData sessionData, AutoFitProcedure procedure, List<StrictSide> sides, List<int> inputLevels, bool clearPreviousMeasurements = false);

        void ClearManualMeasurement(SessionData sessionData, List<StrictSide> sides, List<int> inputLevels);

        void ResetManualMeasurementFlagsAndDate(SessionData sessionData, List<StrictSide> sides);

        /// <summary>
        /// The manual and automatic progress flags are set per session, not per side.
        /// IsAidedMeasurementInProgress reads an aggregate that has no setter of its own.
        /// </summary>
        void SetIsAidedManualMeasurementInProgress(SessionData sessionData, bool value);

        bool IsAidedManualMeasurementInProgress(SessionData sessionData);

        /// <summary>
        /// Done flags are written one side at a time and read back for both sides as
        /// Sideable&lt;bool&gt;.
        /// </summary>
        void SetIsAidedManualMeasurementDone(SessionData sessionData, StrictSide side, bool value);

        void SetIsManualTrimmingDone(SessionData sessionData, StrictSide side, bool value);
        Sideable<bool> IsManualTrimmingDone(SessionData sessionData);

        void AddSideToReprescribeForSpeechmapping(SessionData sessionData, StrictSide side);

        void RemoveSideToReprescribeForSpeechmapping(SessionData sessionData, StrictSide side);

        StrictSide[] SidesToReprescribeForSpeechmapping(SessionData sessionData);

        void SetIsAidedAutomaticMeasurementInProgress(SessionData sessionData, bool value);

        bool IsAidedAutomaticMeasurementInProgress(SessionData sessionData);

        /// <summary>
        /// Previous measurements are updated for a list of sides and input levels, but
        /// RemovePreviousMeasurements takes no side.
        /// </summary>
        void UpdatePreviousMeasurement(SessionData sessionData, StrictSide[] sides, int[] inputLevels);

        void RemovePreviousMeasurements(SessionData sessionData);

        int[] GetInitialMeasurementInputLevels(SessionData sessionData, StrictSide[] sides, bool turboMode);

        bool IsAidedMeasurementInProgress(SessionData sessionData);

        void SetIsLastMeasurementInAutomaticFlow(SessionData sessionData, bool value);

        bool IsLastMeasurementInAutomaticFlow(SessionData sessionData);

        void SetIsAidedMeasurementDone(SessionData sessionData, StrictSide side, bool value);

        void SetDefaultIsAidedMeasurementDone(SessionData sessionData);

        Sideable<bool> IsAidedMeasurementDone(SessionData sessionData);

        /// <summary>
        /// unaidedSii and aidedSii are nullable and default to null, so callers that have no Sii
        /// values can omit them.
        /// </summary>
        void SaveAidedMeasurementToTemporaryData(SessionData sessionData, List<Galmeria.Phoenix.BusinessLogic.AutoFitSpectrum> autoFitSpectrums, StrictSide side, int inputLevel, int? unaidedSii = null, int? aidedSii = null);

        void SetDefaultSii(SessionData sessionData, List<StrictSide> sides);

        void ClearAided(SessionData sessionData, AidedMeasurementOrigin measurementOrigin, StrictSide side, AutoFitProcedure procedure, List<int> inputLevels);

        /// <summary>
        /// Reag post and manual dates are set per side. SaveReagToRealEarData takes three flags:
        /// apply the automatic measurement, apply the manual one, and whether manual is selected.
        /// The current origin has a matching getter and setter.
        /// </summary>
        void SetReagPostDate(SessionData sessionData, System.DateTime dateTime, StrictSide side);
        void SetReagManualDate(SessionData sessionData, System.DateTime dateTime, StrictSide side);
        void SaveReagToRealEarData(SessionData sessionData, StrictSide side, bool applyMeasurement, bool applyManualMeasurement, bool isManualMeasurementSelected);
        AidedMeasurementOrigin CurrentReagMeasurement(SessionData sessionData);
        void SetCurrentReagMeasurement(SessionData sessionData, AidedMeasurementOrigin value);
        void RemoveAutomaticReagFromRealEarData(SessionData sessionData, List<StrictSide> sides);
    }
}

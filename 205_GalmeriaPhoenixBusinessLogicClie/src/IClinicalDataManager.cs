/*
 * WCF service contract for a client's clinical data within a fitting session, covering RECD and
 * REUG data, corrected, measured, in-situ and non-corrected audiograms, audiometry setups, the
 * personal profile, pediatric mode, the audible contrast threshold and personalization. Every
 * request-reply operation carries SkipQueue and every one-way operation does not, so each one-way
 * setter returns nothing to its caller.
 */
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using System.ServiceModel;
using System;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore;

namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    [ServiceContract]
    public interface IClinicalDataManager
    {
        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        Sideable<ClientRECDData> GetClientRECDData(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void SetClientRECDData(string fittingSessionId, Sideable<ClientRECDData> data);

        /// <summary>
        /// The C# compiler fills in the default at the call site, so callers compiled against this
        /// interface send true unless they pass false; the same holds for the defaults on
        /// GetUseInSituAudiogramSetting and SetUseInSituAudiogramSetting.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        Sideable<ClientREUGData> GetClientREUGData(string fittingSessionId, bool downsampleToAudiologicalFrequencies = true);

        [OperationContract(IsOneWay = true)]
        void SetClientREUGData(string fittingSessionId, Sideable<ClientREUGData> data);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        bool IsRealEarMeasurementAt90DegreesAngle(string fittingSessionId);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        Sideable<CorrectedAudiogram> GetCorrectedAudiogram(string fittingSessionId);

        /// <summary>
        /// One-way: the whole Sideable&lt;CorrectedAudiogram&gt; is sent, including each
        /// MeasurementSetup, because it is a DataMember, and no result comes back.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetCorrectedAudiogram(string fittingSessionId, Sideable<CorrectedAudiogram> correctedAudiogram);

        #region Audiometry Setup
        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        Audiometry[] GetValidAudiometrySetups(string fittingSessionId);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        Audiometry[] GetAllCombinationsOfAudiometrySetups(string fittingSessionId);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        REUGMeasurementSetup[] GetValidReugMeasurementSetup(string fittingSessionId);
        #endregion

        #region Person
        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        BasicPersonalProfile GetBasicPersonalProfile(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void SetBasicPersonalProfile(string fittingSessionId, BasicPersonalProfile personalProfile);
        #endregion

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        Sideable<AudiogramSet> GetMeasuredAudiogram(string fittingSessionId);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        string GetSeverity(string fittingSessionId);

        /// <summary>
        /// Takes a non-nullable StrictSide, unlike GetSeverity, which takes no side.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        string GetMonauralSeverity(string fittingSessionId, StrictSide side);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        string GetAudiogramShape(string fittingSessionId, StrictSide side);

        /// <summary>
        /// side is nullable and defaults to null, so a call may name no StrictSide; the matching
        /// setter takes no side at all.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        bool GetUseInSituAudiogramSetting(string fittingSessionId, StrictSide? side = null);

        [OperationContract(IsOneWay = true)]
        void SetUseInSituAudiogramSetting(string fittingSessionId, bool useInSituAudiogram, bool blockReprescriptionSuggested = false);

        [OperationContract(IsOneWay = true)]
        void SetInSituAudiogram(string fittingSessionId, Sideable<Audiogram> audiogram);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        Sideable<Audiogram> GetInSituAudiogram(string fittingSessionId);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        string[] GetIsoLanguageCodes(string fittingSessionId);

        /// <summary>
        /// Read-only in this contract: there is no setter for the non-corrected values, unlike the
        /// corrected audiogram with GetCorrectedAudiogram and SetCorrectedAudiogram.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        Sideable<NonCorrectedAudiogram> GetNonCorrectedAudiogram(string fittingSessionId);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        Sideable<bool> GetClientSSD(string fittingSessionId);

        /// <summary>
        /// Updates one StrictSide per call, while GetClientSSD returns a Sideable&lt;bool&gt;, so
        /// setting several sides takes one call for each.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetClientSSD(string fittingSessionId, StrictSide side, bool setting);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        PediatricClient GetPediatricClient(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void ExitPediatricFittingMode(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void UnconditionallyExitPediatricFittingMode(string fittingSessionId);

        /// <summary>
        /// One-way, so whether pediatric mode was actually entered is not reported back; the caller
        /// needs a separate request-reply call to see the state.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void TryToEnterPediatricFittingMode(string fittingSessionId);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        bool IsChildSafetyApplicable(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void UseBCAudiogram(string sessionId, bool use);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        bool IsBCAudiogramUsed(string sessionId);

        #region PSAP attribute of the client

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        bool IsAdult(string sessionId);

        /// <summary>
        /// Null is a possible result, so callers must handle a null age.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        int? GetClientAgeInMonths(string sessionId);
        #endregion

        #region Audibility Contrast Threshold
        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        double? GetAudibleContrastThresholdValue(string sessionId);

        [OperationContract(IsOneWay =false)]
        [Galmeria.Phoenix.SkipQueue]
        DateTime GetActModificationDate(string sessionId);

        /// <summary>
        /// The nullable act value and its modification time both come from the caller in one
        /// one-way message, while GetActModificationDate returns a non-nullable DateTime.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetAudibleContrastThresholdValue(string sessionId, double? act, DateTime lastModified);
        #endregion

        #region Personalization
        [OperationContract(IsOneWay = false)]
        [SkipQueue]
        PersonalizationMethod GetSelectedPersonalizationMethod(string sessionId);

        [OperationContract(IsOneWay = true)]
        void SetPersonalizationMethod(string sessionId, PersonalizationMethod method);

        /// <summary>
        /// One-way, so the recalculation is started without any completion being reported back to
        /// the caller.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RecalculatePersonalizationRules(string sessionId);

        [OperationContract(IsOneWay = false)]
        [SkipQueue]
        bool IsPersonalizationDone(string sessionId);

        /// <summary>
        /// Judged for the PersonalizationMethod passed in, which need not be the one
        /// GetSelectedPersonalizationMethod returns.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        [SkipQueue]
        bool ShouldShowPersonalizationMethodWarning(string sessionId, PersonalizationMethod method);

        #endregion

    }
}

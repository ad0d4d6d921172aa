// using Galmeria.Phoenix.Common.Defaults;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager {
    /// <summary>
    /// Carries one package's language, current and new version, speaker type and conflict
    /// identifier across the service boundary; the DataMember Order values, 10 to 50, fix the
    /// member order in serialized data.
    /// </summary>
    [DataContract]
    public class SpokenNotificationPackage {
        [DataMember(Order = 10)]
        public string Language {
            get; set;
        }

        [DataMember(Order = 20)]
        public string CurrentVersion {
            get; set;
        }

        [DataMember(Order = 30)]
        public string NewVersion {
            get; set;
        }

        [DataMember(Order = 40)]
        public string SpearkerType {
            get; set;
        }

        [DataMember(Order = 50)]
        public string ConflictId {
            get; set;
        }
    }

    /// <summary>
    /// Service operations for spoken notification packages, each keyed by the fitting session
    /// identifier; one-way operations return no result and report no fault to the caller.
    /// </summary>
    [ServiceContract]
    public interface ISpokenNotificationDduPackageManager {

        [OperationContract(IsOneWay = true)]
        void EvaluateSpokenNotificationConflicts(string fittingSessionId);

        [OperationContract]
        [SkipQueue]
        Sideable<SpokenNotificationPackage> GetSpokenNotificationPackageInformation(string fittingSessionId);

        /// <summary>
        /// Names the sides to update in an array, while language and speaker type come as per-side
        /// values.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void UpdateSpokenNotificationPackages(string fittingSessionId, CommunicationMedium communicationMedium, bool isHighSpeed, StrictSide[] sides, Sideable<string> language, Sideable<string> speakerType);

        [OperationContract(IsOneWay = true)]
        void ReadSpokenNotificationPackageInformation(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void ClearConflictSpoNoNotificationCenterMessages(string fittingSessionId, StrictSide side);

        /// <summary>
        /// Pairs with RestoreFwUpgradeTemporaryDataToCurrentData, which puts the stored package
        /// information back as current data.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void StoreCurrentPackageInfoInFwUpgradeTemporaryData(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void RestoreFwUpgradeTemporaryDataToCurrentData(string fittingSessionId);

        /// <summary>
        /// Unlike the one-way operations, this call waits for its returned value.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        int GetExpectedUpdateDuration(string fittingSessionId, CommunicationMedium communicationMedium, bool isHighSpeed);

    }
}

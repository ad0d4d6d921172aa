using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;

/// <summary>
/// TransferSettings is one-way, so WCF sends no reply and the caller never sees a result or a fault
/// from it. Callers use IsTransferSettingsValid beforehand and GetTransferSettingsResult afterwards
/// to learn the outcome.
/// </summary>
[ServiceContract]
public interface ITransferSettingsManager
{
    /// <summary>
    /// Transfers all features of the source session to the target session.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [SynchroniseQueue]
    void TransferSettings(string sourceSessionId,
        string targetSessionId,
        StrictSide? crosTransmitterSelectionSide,
        string[] configurationFileNames);

    /// <summary>
    /// Gives information about transferring the full setting consisting of a number of features.
    /// </summary>
    [OperationContract]
    [SkipQueue]
    TransferSettingsValidationStatus IsTransferSettingsValid(string sourceSessionId, string targetSessionId);

    /// <summary>
    /// Gives information about transferring the full setting consisting of a number of features.
    /// </summary>
    [OperationContract]
    [SkipQueue]
    TransferSettingsResult GetTransferSettingsResult(string sourceSessionId, string targetSessionId, string[] configurationFileNames);

    /// <summary>
    /// Get NS case suggestion for an Audiogram Transfer.
    /// </summary>
    [OperationContract]
    [SkipQueue]
    NoiseSuppressionVariantClassification? GetNoiseSuppressionCase(string sourceSessionId, string targetSessionId);


    /// <summary>
    /// Returns a host-specific business logic result decision object holding all the results of the decision logic making up the TransferSettings.
    /// </summary>
    [OperationContract]
    [SkipQueue]
    object GetTransferSettingsDecisionResult(string targetSessionId);

    /// <summary>
    /// Gives information about features of source session that are not transferable to the target session.
    /// </summary>
    [OperationContract]
    [SkipQueue]
    Setting[] GetNotTransferableSettings(string sourceSessionId, string targetSessionId);
}


/// <summary>
/// Additional information of a target setting calculation.
/// This helps the caller to decide whether if should let
/// the decision making logic transfer the setting as is,
/// or if he wants to manually transfer the setting.
/// </summary>
public class TransferSettingsResult
{
    /// <summary>
    /// These are public fields, not properties. The two sequences are kept apart, so the same
    /// feature result is expected in only one of them.
    /// </summary>
    public IEnumerable<SingleFeatureTransferResult> TransferredFeatures;
    public IEnumerable<SingleFeatureTransferResult> NotTransferredFeatures; 
}

/// <summary>
/// Contains the complete information about a transferred feature.
/// </summary>
[DebuggerDisplay("{Setting}")]
public class SingleFeatureTransferResult
{
    public IEnumerable<string> TransferredTrimmerPaths;
    public Setting Setting;
}


/// <summary>
/// No member has an explicit value, so the first member is 0 and is also the value of an
/// uninitialised field. Reordering members changes their numeric values.
/// </summary>
public enum TransferSettingsInfoStatus
{
    /// <summary>
    /// Binaural gain differences are transferred
    /// </summary>
    TransferWithSpecificDome,
    /// <summary>
    /// This setting will transfer an output exceeding the recommendation.
    /// </summary>
    GainExceedingFeedbackLimit,
    /// <summary>
    /// The setting will not exploit the targeted CROS channel for that level.
    /// The targeted CROS channel will contain original MPO settings.
    /// </summary>
    MPOSuboptimalForTarget,
    /// <summary>
    /// The source CROS settings probably will have a suboptimal MPO as there is less
    /// Headroom transferred for this level.The target CROS channel will have the original settings.
    /// </summary>
    MPOSuboptimalForSource,
}

public enum TransferSettingsValidationStatus
{
    /// <summary>
    /// IsValid is pinned to 0, so default(TransferSettingsValidationStatus), including a field that
    /// was never set, reads as valid. The other members number on from 1 in declaration order, so
    /// inserting or reordering members shifts the numeric value of every later member.
    /// </summary>
    IsValid = 0,
    NoSourceSession,
    NoTargetSession,
    TransferSidesIncompatibility,
    RationaleNotAvailable,
    BinauralConflict,
    IncompatibleCompressionConcept,
    IncompatiblePlatformTarget,
    // The names 179's SelectSettingsStepViewModel reads (its resource keys name the values above)
    Valid = IsValid,
    RationaleMissing = RationaleNotAvailable,
    InvalidTransferSides = TransferSidesIncompatibility,
    // The names 179's SimpleMenuAndToolBarCommands reads (its messages: sides mismatch, no target instruments, incompatible
    // platform target, the source's rationale missing for the target); IgnoredTarget is its own value (it shares the no-target message)
    SidesMismatch = TransferSidesIncompatibility,
    NoTargetInstruments = NoTargetSession,
    IncompatibleInstruments = IncompatiblePlatformTarget,
    RationaleMismatch = RationaleNotAvailable,
    IgnoredTarget = 8,
}

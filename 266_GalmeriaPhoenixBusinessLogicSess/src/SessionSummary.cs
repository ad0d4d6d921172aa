/*
 * Reports the state of one fitting session as a data contract: load and save flags, pending
 * changes, connection, fitting mode, data protection and fast-view content. Only SessionId is
 * required when deserializing, so every other member may be absent.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

[DataContract]
public class SessionSummary
{
    /// <summary>
    /// Because IsRequired is set, deserialization fails when SessionId is missing from the incoming
    /// data.
    /// </summary>
    [DataMember(IsRequired = true)]
    public string SessionId { get; set; }

    [DataMember]
    public bool IsEmpty { get; set; }

    [DataMember]
    public bool HasSelectionData { get; set; }

    [DataMember]
    public bool HasFittingData { get; set; }

    [DataMember]
    public bool NewAudiogramAvailable { get; set; }

    /// <summary>
    /// FswAct is nullable, so a missing value stays distinct from zero.
    /// </summary>
    [DataMember]
    public double? FswAct { get; set; }

    [DataMember]
    public bool PredictedRecdChanged { get; set; }

    [DataMember]
    public bool ChildAgeGroupChanged { get; set; }

    [DataMember]
    public Sideable<bool> IsConnected { get; set; }

    [DataMember]
    public bool IsSaved { get; set; }

    [DataMember]
    public bool IsFollowUp { get; set; }

    [DataMember]
    public bool IsLoadComplete { get; set; }

    [DataMember]
    public bool NewActAvailable { get; set; }

    [DataMember]
    public FittingMode FittingMode { get; set; }

    [DataMember]
    public DataProtection DataProtection { get; set; }
    
    [DataMember]
    public StrictSide[] InstrumentSettingsRevertableSides { get; set; }

    [DataMember]
    public bool ReevaluateMeasuredRecd { get; set; }

    [DataMember]
    public SessionFastViewData FastView { get; set; }

    [DataMember]
    public bool HasBimodalData { get; set; }
}

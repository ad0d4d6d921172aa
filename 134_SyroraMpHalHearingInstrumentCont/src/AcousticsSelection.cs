using System.Runtime.Serialization;

namespace Syrora.MpHal.HearingInstrumentContracts;

/// <summary>
/// Model of acoustics selection.
/// </summary>
[DataContract]
public class AcousticsSelection
{
    /// <summary>
    /// Gets and sets the external Earpiece selection/decision.
    /// </summary>
    [DataMember]
    public string Earpiece { get; set; }

    /// <summary>
    /// Gets and sets the external Hook selection/decision.
    /// </summary>
    [DataMember]
    public string Hook { get; set; }

    /// <summary>
    /// Gets and sets the external Vent selection/decision.
    /// </summary>
    [DataMember]
    public string Vent { get; set; }

    /// <summary>
    /// Gets and sets the external Tubing selection/decision.
    /// </summary>
    [DataMember]
    public string Tubing { get; set; }

    /// <summary>
    /// Gets and sets the external FittingLevel selection/decision.
    /// </summary>
    [DataMember]
    public string FittingLevel { get; set; }
}

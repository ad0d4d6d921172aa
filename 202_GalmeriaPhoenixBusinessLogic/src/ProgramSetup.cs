/*
 * Describes one program set up on an instrument: its identifier, template and rationale name, plus
 * an optional label, comment and client explanation. ProgramId, ProgramTemplate and RationaleName
 * are marked IsRequired, so data-contract deserialization fails if any is missing from the input,
 * while the other members may be absent. Copy assigns every member to a new instance, and sharing
 * the immutable strings keeps the copies independent.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract]
[SessionDataContract]
[DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
public class ProgramSetup
{
    /// <summary>
    /// Orders step by 10, fixing the serialized sequence.
    /// </summary>
    [DataMember(Order = 10)]
    [DataDictionary(ValidFrom = "20.2")]
    public string? ProgramComment { get; set; }

    /// <summary>
    /// An enum always has a value in memory; IsRequired applies to the serialized form.
    /// </summary>
    [DataMember(Order = 20, IsRequired = true)]
    [DataDictionary(ValidFrom = "20.2")]
    public ProgramId ProgramId { get; set; }

    [DataMember(Order = 30)]
    [DataDictionary(ValidFrom = "20.2")]
    public string? ProgramLabel { get; set; }

    [DataMember(Order = 40)]
    [DataDictionary(ValidFrom = "20.2")]
    public bool IsProgramLabelDefault { get; set; }

    /// <summary>
    ///  ID for a program configuration, used to determine which programs are active in the instrument.
    /// </summary>
    [DataMember(Order = 50, IsRequired = true)]
    [DataDictionary(ValidFrom = "20.2")]
    public string ProgramTemplate { get; set; } = default!;

    /// <summary>
    /// default! leaves these null on a newly constructed instance until assigned.
    /// </summary>
    [DataMember(Order = 60, IsRequired = true)]
    [DataDictionary(ValidFrom = "20.2")]
    public string RationaleName { get; set; } = default!;

    [DataMember(Order = 70)]
    [DataDictionary(ValidFrom = "20.2")]
    public string? ProgramAdditionalExplanationForClient { get; set; }

    public ProgramSetup Copy()
    {
        // All seven members are listed; a member added to the class must be added here too, or
        // copies will lose it.
        return new ProgramSetup
        {
            ProgramId = ProgramId,
            IsProgramLabelDefault = IsProgramLabelDefault,
            RationaleName = RationaleName,
            ProgramTemplate = ProgramTemplate,
            ProgramComment = ProgramComment,
            ProgramLabel = ProgramLabel,
            ProgramAdditionalExplanationForClient = ProgramAdditionalExplanationForClient
        };
    }
}

/*
 * Data contract passed to ModifyMatrixTrimmer to describe one change to the matrix trimmer at
 * Path. It carries a grid, a jagged boolean selection, a step number and a minimum delta.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerManager;

[DataContract]
[DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = nameof(ServiceType.Godzilla))]
public class MatrixTrimmerDelta
{
    [DataMember]
    [DataDictionary(ValidFrom = "20.2")]
    public string? Path { get; set; }
    [DataMember]
    [DataDictionary(ValidFrom = "20.2")]
    public FrequencyLevelGrid? Grid { get; set; }
    [DataMember]
    [DataDictionary(ValidFrom = "20.2")]
    public bool[][]? GridSelection { get; set; }
    [DataMember]
    [DataDictionary(ValidFrom = "20.2")]
    public int StepNumber { get; set; }
    [DataMember]
    [DataDictionary(ValidFrom = "20.2")]
    public double MinDelta { get; set; }
}

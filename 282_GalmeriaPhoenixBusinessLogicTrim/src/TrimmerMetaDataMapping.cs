/*
 * Links one possible trimmer value to an array of metadata numbers. Copy clones the array so the
 * copy and the source do not share it.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerManager;

public class TrimmerMetaDataMapping
{
    [DataMember]
    public string? PossibleValue { get; set; }

    [DataMember]
    public double[]? Metadata { get; set; }

    public TrimmerMetaDataMapping Copy()
    {
        return new TrimmerMetaDataMapping
        {
            PossibleValue = PossibleValue,
            Metadata = (double[]?)Metadata?.Clone()
        };
    }
}

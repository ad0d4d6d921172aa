/*
 * Holds an in-situ audiogram for each side along with whether it is in use. Copy builds a new
 * instance whose Sideable container is rebuilt with a Copy of each side's audiogram.
 */
#nullable enable
using System;

using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract, SessionDataContract]
[DataDictionary(DataSensitivity = Sensitivity.Regular, Type = "Data", Service = "Godzilla")]
public class InSituAudiometryData
{
    [DataMember(Order = 10), DataDictionary(ValidFrom = "20.2")]
    public Sideable<Audiogram> Audiogram { get; set; } = null!;

    [DataMember(Order = 20), DataDictionary(ValidFrom = "20.2")]
    public bool UseInSituAudiogram { get; set; } = default;

    public InSituAudiometryData Copy()
    {
        var result = new InSituAudiometryData {
            UseInSituAudiogram = UseInSituAudiogram
        };

        // A null Audiogram stays null in the copy; otherwise each side that StrictSides yields is
        // copied into a fresh container.
        if (Audiogram is not null) {
            result.Audiogram = new Sideable<Audiogram>();

            foreach (var side in Audiogram.StrictSides())
                result.Audiogram.Assign(side, Audiogram.Value(side).Copy());
        }

        return result;
    }
}

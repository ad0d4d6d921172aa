using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;

/// <summary>
/// Frequency dependent level mapping that holds individual level offset corrections to be used after
/// an InSitu audiometry procedure has been performed.
/// </summary>
[DataContract]
[SessionDataContract]
public class LevelMapping
{
    /// <summary>
    /// Gets or sets the mapping frequencies.
    /// </summary>
    [DataMember(Order = 10)]
    public double[] Frequencies { get; set; }

    /// <summary>
    /// Gets or sets the level offsets at each frequency.
    /// </summary>
    [DataMember(Order = 20)]
    public double[] Offsets { get; set; }

    /// <summary>
    /// Returns a new copy of this LevelMapping.
    /// </summary>
    public LevelMapping Copy() => new()
    {
        Frequencies = this.Frequencies?.Copy(),
        Offsets = this.Offsets?.Copy(),
    };
};

using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;

/// <summary>
/// Data object holding state of in situ audiometry.
/// </summary>
[DataContract]
[SessionDataContract]
public class InSituState : IGenericDataObject
{
    /// <summary>
    /// Identifies the status for the sides state.
    /// </summary>
    [DataMember(Order = 10)]
    public Sideable<InSituStatus> Status { get; set; } = new Sideable<InSituStatus>();

    /// <summary>
    /// Identifies if the tone is being played for the sides state.
    /// </summary>
    [DataMember(Order = 20)]
    public Sideable<bool> IsTonePlaying { get; set; } = new Sideable<bool>();

    /// <summary>
    /// The level mappings to use in InSituAudiometry
    /// </summary>
    [DataMember(Order = 30)]
    public Sideable<LevelMapping> LevelMappings { get; set; } = new Sideable<LevelMapping>();

    /// <summary>
    /// Gets the current frequency in Hertz.
    /// </summary>
    [DataMember(Order = 40)]
    public int Frequency { get; set; }

    /// <summary>
    /// Gets the current level in dB HL.
    /// </summary>
    [DataMember(Order = 50)]
    public int Level { get; set; }

    /// <summary>
    /// Gets the current tone type.
    /// </summary>
    [DataMember(Order = 60)]
    public ToneType ToneType { get; set; }

    /// <inheritdoc />
    public IGenericDataObject Copy() => new InSituState
    {
        Status = new Sideable<InSituStatus> { Left = this.Status.Left, Right = this.Status.Right },
        IsTonePlaying = new Sideable<bool> { Left = this.IsTonePlaying.Left, Right = this.IsTonePlaying.Right },
        LevelMappings = new Sideable<LevelMapping> { Left = this.LevelMappings.Left?.Copy(), Right = this.LevelMappings.Right?.Copy() },
        Frequency = this.Frequency,
        Level = this.Level,
        ToneType = this.ToneType,
    };
}

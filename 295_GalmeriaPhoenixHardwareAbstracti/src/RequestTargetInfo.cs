/*
 * Target request details delivered through TargetRequested.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

[DataContract]
public class RequestTargetInfo
{
    [DataMember]
    public string Rationale { get; set; }

    [DataMember]
    public int[] Levels { get; set; }

    /// <summary>
    /// One Boolean per side.
    /// </summary>
    [DataMember]
    public Sideable<Boolean> Sides { get; set; }

    [DataMember]
    public string TargetType { get; set; }

    [DataMember]
    public Spectrum Reug { get; set; }

    /// <summary>
    /// Accompanies the Reug spectrum.
    /// </summary>
    [DataMember]
    public int ReugReferenceOrientation { get; set; }
}

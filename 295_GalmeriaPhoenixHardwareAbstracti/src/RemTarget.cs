/*
 * One side's target curve at a given input level, as returned by GetRemTarget and set through
 * SetTargetCurve.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

[DataContract]
public class RemTarget
{
    [DataMember]
    public int InputLevel { get; set; }
    [DataMember]
    public StrictSide Side { get; set; }
    [DataMember]
    public Spectrum Spectrum { get; set; }
}

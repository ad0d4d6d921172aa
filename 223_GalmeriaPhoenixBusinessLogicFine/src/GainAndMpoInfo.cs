/*
 * Solution details that hold a jagged array of gain deltas and a flat array of MPO deltas, after
 * the base SolutionId and Description.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
  [DataContract]
  public class GainAndMpoInfo : SolutionInformation
  {
    [DataMember(Order = 30)]
    public double[][] DeltaGain { get; set; }
    
    [DataMember(Order = 40)]
    public double[] DeltaMpo { get; set; }
    
  }
}

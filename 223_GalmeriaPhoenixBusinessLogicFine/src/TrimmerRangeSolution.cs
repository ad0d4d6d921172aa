/*
 * A per-trimmer result: a Delta, Sideable current and end values, a prevention cause, possible
 * values, and the trimmer name.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
  [DataContract]
  public class TrimmerRangeSolution : SolutionInformation
  {
    [DataMember(Order = 30)]
    public int Delta { get; set; }
    
    [DataMember(Order = 40)]
    public Sideable<string> CurrentTrimmerValue { get; set; }
    
    [DataMember(Order = 50)]
    public Sideable<string> EndTrimmerValue { get; set; }

    [DataMember(Order = 60)]
    public Sideable<string> TrimmerPreventionCause { get; set; }
    
    [DataMember(Order = 70)]
    public Sideable<string[]> PossibleValues { get; set; }
    
    [DataMember(Order = 80)]
    public string TrimmerName { get; set; }

    /// <summary>
    /// Left-aligns TrimmerName in a 50-character field and prints a null Left or Right value as
    /// empty; CurrentTrimmerValue and EndTrimmerValue themselves must be non-null.
    /// </summary>
    public override string ToString() =>
      $"{TrimmerName,-50} Left: {CurrentTrimmerValue.Left ?? string.Empty} to {EndTrimmerValue.Left ?? string.Empty} Right: {CurrentTrimmerValue.Right ?? string.Empty} to {EndTrimmerValue.Right ?? string.Empty}";
  }
}

/*
 * Solution details that group several TrimmerRangeSolution entries under one SolutionId and
 * description.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
  [DataContract]
  public class TrimmerRangeAggregateInformation : SolutionInformation
  {
    [DataMember(Order = 30)]
    public TrimmerRangeSolution[] TrimmerRangeSolutions { get; set; }
  }
}

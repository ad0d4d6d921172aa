/*
 * Base details returned for one solution, holding its Id and description; subclasses add their
 * data from order 30 on.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
  [DataContract]
  public class SolutionInformation
  {
    [DataMember(Order = 10)]
    public string SolutionId { get; set; }
    
    [DataMember(Order = 20)]
    public string Description { get; set; }
  }
}

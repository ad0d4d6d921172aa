/*
 * A Complaint node with an enabled flag and an array of Sideable-wrapped Solution entries;
 * Solutions has no default, so it may be null.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
  [DataContract]
  public class Complaint : FineTuningAssistantDataItemId
  {
    [DataMember(Order = 40)]
    public bool IsEnabled { get; set; }
  
    [DataMember(Order = 50)]
    public Sideable<Solution>[] Solutions { get; set; }
  }
}

/*
 * Middle tree level between Category and Complaint; Complaints defaults to an empty array rather
 * than null.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
  [DataContract]
  public class Topic : FineTuningAssistantDataItemId
  {
    [DataMember(Order = 40)]
    public Complaint[] Complaints { get; set; } = Array.Empty<Complaint>();
    
  }
}

/*
 * Shared identity for tree items: Id, Description and SectionId serialize at orders 10 to 30, so
 * subclasses number their own members from 40. Hashing uses only Id, which must be non-null when
 * hashed.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
  [DataContract]
  public abstract class FineTuningAssistantDataItemId
  {
    [DataMember(Order = 10)]
    public string Id { get; set; }
  
    [DataMember(Order = 20)]
    public string Description { get; set; }

    [DataMember(Order = 30)]
    public string SectionId { get; set; }
    
    public override string ToString() => $"Id: {Id} Section {SectionId} Description: {Description}";
    
    public override int GetHashCode() => Id.GetHashCode();
  }
}

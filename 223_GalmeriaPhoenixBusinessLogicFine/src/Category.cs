/*
 * A tree node whose Topics default to an empty array, so a new Category never holds null there.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
  [DataContract]
  public class Category : FineTuningAssistantDataItemId
  {
    [DataMember(Order = 40)]
    public Topic[] Topics { get; set; } = Array.Empty<Topic>();
  }
}

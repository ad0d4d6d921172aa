/*
 * A selectable solution in the tree, with value equality over its Id, flags, strings and both text
 * arrays, and a hash built from those same fields.
 */
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
  [DataContract]
  public class Solution : FineTuningAssistantDataItemId
  {
    [DataMember(Order = 40)]
    public bool? IsEnabled { get; set; }
  
    [DataMember(Order = 50)]
    public string Type { get; set; }
    
    [DataMember(Order = 60)]
    public string Priority { get; set; }

    [DataMember(Order = 70)]
    public FormattedText[] TextIds { get; set; }
    
    [DataMember(Order = 80)]
    public string UndoTextId { get; set; }
    
    [DataMember(Order = 90)]
    public string[] UnavailableTextIds { get; set; }

    public override bool Equals(object obj)
    {
      // Passes to the typed overload, which checks Id first, then the scalar fields, and the
      // unavailable-text array last.
      return obj is Solution other && Equals(other);
    }

    protected bool Equals(Solution other)
    {
      // Id.Equals is called on this instance's Id, so Id must be non-null here; the other strings
      // and the nullable flag compare by value.
      if (Id.Equals(other.Id) && IsEnabled == other.IsEnabled && Type == other.Type && 
          Priority == other.Priority && ListsAreEqual(TextIds, other.TextIds) && UndoTextId == other.UndoTextId)
      {
        return ListsAreEqual(UnavailableTextIds, other.UnavailableTextIds);
      }

      return false;
    }

    private bool ListsAreEqual(FormattedText[] firstList, FormattedText[] otherList)
    {
      // Two null arrays count as equal; otherwise elements are compared in order with
      // FormattedText.Equals.
      if (firstList != null || otherList != null)
      {
        if (firstList == null)
        {
          return false;
        }

        var my = otherList ?? System.Array.Empty<FormattedText>();
        return firstList.SequenceEqual(my);
      }

      return true;
    }
    
    /// <summary>
    /// Same rule as the FormattedText overload, with the default ordinal comparison for each string
    /// element.
    /// </summary>
    private bool ListsAreEqual(string[] firstList, string[] otherList)
    {
      if (firstList != null || otherList != null)
      {
        if (firstList == null)
        {
          return false;
        }

        var my = otherList ?? System.Array.Empty<string>();
        return firstList.SequenceEqual(my);
      }

      return true;
    }

    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = base.GetHashCode();
        // A null IsEnabled adds 0, while true and false add different values.
        hashCode = (hashCode * 397) ^ IsEnabled.GetHashCode();
        hashCode = (hashCode * 397) ^ (Type != null ? Type.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (Priority != null ? Priority.GetHashCode() : 0);
        // Arrays fold in order, so the same texts in a different order usually hash differently,
        // which matches the order-sensitive equality.
        hashCode = (hashCode * 397) ^ (TextIds != null ? TextIds.Aggregate(0, (h, t) => (h * 397) ^ (t != null ? t.GetHashCode() : 0)) : 0);
        hashCode = (hashCode * 397) ^ (UndoTextId != null ? UndoTextId.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (UnavailableTextIds != null ? UnavailableTextIds.Aggregate(0, (h, t) => (h * 397) ^ (t != null ? t.GetHashCode() : 0)) : 0);
        return hashCode;
      }
    }
  }
}

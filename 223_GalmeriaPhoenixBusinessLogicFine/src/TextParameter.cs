/*
 * One indexed, named parameter of a FormattedText, with a member-wise copy and value equality over
 * its index, value and name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
  [DataContract]
  public class TextParameter
  {
    [DataMember(Order = 10)]
    public int ParameterIndex { get; set; }
    
    [DataMember(Order = 20)]
    public string Parameter { get; set; }
    
    [DataMember(Order = 30)]
    public string ParameterName { get; set; }

    /// <summary>
    /// Every field is an int or an immutable string, so this member-wise copy is fully independent
    /// of the source.
    /// </summary>
    public TextParameter Clone() => new TextParameter
    {
      ParameterIndex = ParameterIndex,
      Parameter = Parameter,
      ParameterName = ParameterName
    };

    public override bool Equals(object obj)
    {
      // The string fields compare by value with ==, so two null values match.
      return obj is TextParameter other &&
             ParameterIndex == other.ParameterIndex &&
             Parameter == other.Parameter &&
             ParameterName == other.ParameterName;
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Fields combine in a fixed order. unchecked keeps the multiply wrapping even if overflow
        // checking is on for the project, and EqualityComparer hashes a null string as 0.
        var hashCode = -1572294705;
        hashCode = hashCode * -1521134295 + ParameterIndex.GetHashCode();
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Parameter);
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ParameterName);
        return hashCode;
      }
    }
  }
}

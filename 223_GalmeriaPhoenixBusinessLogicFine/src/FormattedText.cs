/*
 * A text identifier with ordered parameters, plus deep cloning and value equality, so instances
 * with the same TextId and equal parameter sequences compare and hash alike.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
  [DataContract]
  public class FormattedText
  {
    [DataMember(Order = 10)]
    public string TextId { get; set; }
    [DataMember(Order = 20)]
    public TextParameter[] Parameters { get; set; }

    /// <summary>
    /// Each parameter is copied through TextParameter.Clone, so the clone shares no parameter
    /// objects with this one; a null array stays null.
    /// </summary>
    public FormattedText Clone() => new FormattedText
    {
      TextId = TextId,
      Parameters = Parameters?.Select(x => x.Clone()).ToArray()
    };

    public override bool Equals(object obj)
    {
      return obj is FormattedText other && AreEqual(other);
    }

    private bool AreEqual(FormattedText other)
    {
      if (TextId == other.TextId)
      {
        var myParameters = Parameters;
        if (myParameters == null)
        {
          return other.Parameters == null;
        }

        var otherParameters = other.Parameters ?? Array.Empty<TextParameter>();
        // SequenceEqual compares element by element, in order, using TextParameter.Equals.
        return myParameters.SequenceEqual(otherParameters);
      }

      return false;
    }

    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = TextId != null ? TextId.GetHashCode() : 0;
        // Parameters fold left with the same multiplier, and null and empty arrays both add 0; for
        // example, a null TextId with no parameters hashes to 0.
        hashCode = (hashCode * 397) ^ (Parameters != null ? Parameters.Aggregate(0, (h, p) => (h * 397) ^ (p != null ? p.GetHashCode() : 0)) : 0);
        return hashCode;
      }
    }
  }
}

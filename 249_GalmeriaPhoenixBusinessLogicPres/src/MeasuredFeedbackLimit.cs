/*
 * Holds one side's feedback gain limit as a serializable vector, plus a flag saying whether it was
 * measured; the factory builds it from the FeedbackLimit unit, and Copy duplicates it.
 */
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

using System;
using System.Linq;
using System.Runtime.Serialization;

[DataContract]
public class MeasuredFeedbackLimit
{
    public MeasuredFeedbackLimit()
    {
    }

    public MeasuredFeedbackLimit(double[]? measuredFeedbackLimit, bool isMeasured)
    {
        FeedbackLimit = measuredFeedbackLimit?.Copy();
        IsMeasured = isMeasured;
    }

    [DataMember]
    public double[]? FeedbackLimit { get; set; }

    [DataMember]
    public bool IsMeasured { get; set; }

    public MeasuredFeedbackLimit Copy()
    {
        // ToArray makes a new array, so the copy does not share the limit vector with this
        // instance.
        return new MeasuredFeedbackLimit(FeedbackLimit?.ToArray(), IsMeasured);
    }

    public override string ToString()
    {
        // A null or empty limit prints as an empty string, not as "[]".
        if (FeedbackLimit == null || !FeedbackLimit.Any())
        {
            return String.Empty;
        }
        return "[" + string.Join(" , ", FeedbackLimit.Select(value => value)) + "]";
    }
}

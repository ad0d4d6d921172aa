/*
 * Abstract base for serializable trimmer property payloads, each of which supplies its own Copy.
 * FeedbackRiskProperty carries an array of feedback risks.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    public abstract class TrimmerPropertiesBase
    {
        public abstract TrimmerPropertiesBase Copy();
    }

    [DataContract]
    [SessionDataContract]
    public class FeedbackRiskProperty : TrimmerPropertiesBase
    {
        public FeedbackRiskProperty()
        {
        }

        /// <summary>
        /// Keeps the given array itself, not a copy.
        /// </summary>
        public FeedbackRiskProperty(FeedbackRisk[] feedbackRisks)
        {
            FeedbackRisks = feedbackRisks;
        }

        [DataMember]
        public FeedbackRisk[] FeedbackRisks { get; set; }

        public override TrimmerPropertiesBase Copy()
        {
            // Clone makes a new array of the same elements, so the copy's array can be replaced or
            // changed apart from this one; a null array stays null.
            return new FeedbackRiskProperty
            {
                FeedbackRisks = (FeedbackRisk[])FeedbackRisks?.Clone()
            };
        }
    }
}

using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// BasicPersonalProfile data class
    /// </summary>
    [DataContract]
    public class BasicPersonalProfile
    {
        /// <summary>
        /// Age
        /// </summary>
        [DataMember]
        public int AgeInMonths { get; set; }

        /// <summary>
        /// Gender
        /// </summary>
        [DataMember]
        public GenderId Gender { get; set; }

        /// <summary>
        /// Language category
        /// </summary>
        [DataMember]
        public LanguageCategoryId LanguageCategory { get; set; }

        /// <summary>
        /// Language code
        /// </summary>
        [DataMember]
        public string LanguageCode { get; set; }

        /// <summary>
        /// Hearing aid fitting rationale
        /// </summary>
        [DataMember]
        public string FittingRationale { get; set; }

        /// <summary>
        /// Experience
        /// </summary>
        [DataMember]
        public Sideable<ClientExperience> Experience { get; set; }
    }
}

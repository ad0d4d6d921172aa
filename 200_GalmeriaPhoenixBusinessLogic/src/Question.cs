using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Question class for questions presented for the 
    /// user when specialist advice was asked.
    /// Question might have answers.
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionaryAttribute(Type = "Data", DataSensitivity = Sensitivity.ContainsPatientData, Service = "Godzilla")]
    public class Question
    {
        /// <summary>
        /// Question identifier
        /// </summary>
        [DataMember(Order = 10)]
        [XmlAttribute]
        [DataDictionaryAttribute(ValidFrom = "20.2", Comment = "This is an identifier for which question was answered in a multiple question situation. Not personal data")]
        public string Id { get; set; }

        /// <summary>
        /// Question key
        /// </summary>
        [DataMember(Order = 20)]
        [XmlAttribute]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string Key { get; set; }

        /// <summary>
        /// Does this question support multiple selections 
        /// </summary>
        [DataMember(Order = 30)]
        [XmlAttribute]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public bool MultiSelect { get; set; }

        /// <summary>
        /// Answers for this question
        /// </summary>
        [DataMember(Order = 40)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public Answer[] Answers { get; set; }

        #region Copy

        /// <summary>
        /// Copy the question
        /// </summary>
        public Question Copy()
        {
            // The scalar members are copied by value. Answers are copied one by one so the copy
            // shares no Answer instances with the source.
            Question q = new Question();

            q.MultiSelect = this.MultiSelect;
            q.Id = this.Id;
            q.Key = this.Key;
            // A null Answers array stays null, and an empty array becomes a new empty array.
            if (this.Answers != null)
            {
                q.Answers = new Answer[this.Answers.Length];
                for (int i = 0; i < this.Answers.Length; i++)
                {
                    // A null slot stays null at the same index, so answer positions line up with
                    // the source.
                    q.Answers[i] = this.Answers[i] != null ? this.Answers[i].Copy() : null;
                }
            }

            return q;
        }

        #endregion Copy
    }
}

/*
 * QuestionnaireElement forms a tree: each node carries its own questions and an array of child
 * elements, and each child may hold more questions and children. Copy walks that tree recursively,
 * rebuilding every question array and child array, so the result shares no arrays and no Question
 * or element objects with the source.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Questionnaire element, which may hold questions and child elements.
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionaryAttribute(Type = "Data", DataSensitivity = Sensitivity.ContainsPatientData, Service = "Godzilla")]
    public class QuestionnaireElement
    {
        /// <summary>
        /// Element identifier
        /// </summary>
        [DataMember(Order = 10)]
        [XmlAttribute]
        [DataDictionaryAttribute(ValidFrom = "20.2", Comment = "This is an identifier for which part of a questionnaire is active. Not personal data")]
        public string Id { get; set; }

        /// <summary>
        /// Element key
        /// </summary>
        [DataMember(Order = 20)]
        [XmlAttribute]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string Key { get; set; }

        /// <summary>
        /// Is the element enabled
        /// </summary>
        [DataMember(Order = 30)]
        [XmlAttribute]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Questions under this queastionnaire element.
        /// Currently used by Specialist thingie (SpecialistCarousel)
        /// </summary>
        [DataMember(Order = 40)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public Question[] Questions { get; set; }

        /// <summary>
        /// Elements under this element
        /// </summary>
        [DataMember(Order = 50)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public QuestionnaireElement[] Elements { get; set; }

        #region Copy

        /// <summary>
        /// Copy the questionnaire element (deep copy)
        /// </summary>
        public QuestionnaireElement Copy()
        {
            // Scalar members are copied first; Id and Key are strings and can be shared.
            QuestionnaireElement elementCopy = new QuestionnaireElement();
            elementCopy.IsEnabled = this.IsEnabled;
            elementCopy.Id = this.Id;
            elementCopy.Key = this.Key;
            if (this.Questions != null)
            {
                // The array length is kept, including null slots, so indexes line up between
                // source and copy; for example, questions {Q1, null, Q2} copy to {Q1', null, Q2'}.
                elementCopy.Questions = new Question[this.Questions.Length];
                for (int questionIndex = 0; questionIndex < this.Questions.Length; questionIndex++)
                {
                    // Question.Copy in turn copies its Answers array, so the answers are
                    // duplicated too.
                    elementCopy.Questions[questionIndex] =
                        this.Questions[questionIndex] != null ? this.Questions[questionIndex].Copy() : null;
                }
            }
            if (this.Elements != null)
            {
                // A null Elements array stays null, while an empty one becomes a new empty array.
                elementCopy.Elements = new QuestionnaireElement[this.Elements.Length];
                for (int elementIndex = 0; elementIndex < this.Elements.Length; elementIndex++)
                {
                    // Recursion goes as deep as the tree; each child's Copy repeats this whole
                    // method for its own subtree.
                    elementCopy.Elements[elementIndex] =
                        this.Elements[elementIndex] != null ? this.Elements[elementIndex].Copy() : null;
                }
            }

            // The returned tree is new at every level, so editing it does not affect this element.
            return elementCopy;
        }

        #endregion Copy
    }
}

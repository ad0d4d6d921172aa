using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Answer class for questions the user has 
    /// answered during when specialist advice was asked
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionaryAttribute(Type = "Data", DataSensitivity = Sensitivity.ContainsPatientData, Service = "Godzilla")]
    public class Answer
    {
        /// <summary>
        /// Answer identifier
        /// </summary>
        [DataMember(Order = 10)]
        [XmlAttribute]
        [DataDictionaryAttribute(ValidFrom = "20.2", Comment = "This is an identifier for which answer was selected in a multiple choice situation. Not personal data")]
        public string Id { get; set; }

        /// <summary>
        /// True if the answer was the selected one.
        /// In click, click, clam, hear, hear, huh situation only one can get true.
        /// But in app, app, watch, no thanks there can be same answer only once
        /// </summary>
        [DataMember(Order = 20)]
        [XmlAttribute]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public bool IsSelected { get; set; }

        /// <summary>
        /// Answer key
        /// </summary>
        [DataMember(Order = 30)]
        [XmlAttribute]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string Key { get; set; }

        #region Copy

        /// <summary>
        /// Copy the answer
        /// </summary>
        public Answer Copy()
        {
            // All three members are a bool or strings, so copying them by assignment leaves the
            // copy independent of the source. A member added later must also be added here.
            Answer a = new Answer();

            a.IsSelected = this.IsSelected;
            a.Id = this.Id;
            a.Key = this.Key;

            return a;
        }

        #endregion Copy
    }
}

using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Preferences
{
    [Serializable]
    public class PreferenceOption
    {
        #region Constructors
        public PreferenceOption()
        {
            // Options absent the attribute in XML stay enabled, because the serializer keeps this
            // default when the attribute is missing.
            IsEnabled = true;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the unique ID of the Choice.
        /// </summary>
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Label value of this choice.
        /// </summary>
        [XmlAttribute]
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the resource key for the Label value of this choice.
        /// </summary>
        [XmlAttribute]
        public string LabelKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the choice is enabled.
        /// </summary>
        [XmlAttribute]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets an optional Condition name that should allow or prevent this choice.
        /// </summary>
        [XmlAttribute]
        public string ConditionName { get; set; }
        #endregion
    }
}

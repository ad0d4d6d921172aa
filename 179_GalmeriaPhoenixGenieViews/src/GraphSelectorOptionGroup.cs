/*
 * XML-bound group of graph selector options with a selection mode, an enabled flag, an optional
 * condition id and an optional dependency element. The group's keys follow the same pattern as
 * GraphSelectorOption: an explicit XML value is used, otherwise a key is derived from Id and
 * cached on first read. Options come from repeated "Option" elements.
 * GraphSelectorOptionGroupDependency holds the dependency's two raw string attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews
{
    [Serializable]
    public class GraphSelectorOptionGroup
    {
        private const string CommandPrefix = "GraphSelector.";
        private const string CommandSuffix = "";
        private const string StringPrefix = "String.Graph.Options.";
        private const string LabelSuffix = ".Label";
        private const string DescriptionSuffix = ".Description";

        private string commandConditionId;
        private string commandKey;
        private string labelKey;
        private string descriptionKey;
        private string graphicKey;

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public SelectionMode SelectionMode { get; set; }

        [XmlAttribute]
        public bool IsEnabled { get; set; }

        [XmlAttribute("Command")]
        public string CommandKey
        {
            get
            {
                if (string.IsNullOrEmpty(commandKey))
                {
                    // The command prefix here is only "GraphSelector.", so Id "A" gives
                    // "GraphSelector.A".
                    commandKey = CommandPrefix + Id;
                }

                return commandKey;
            }

            set { commandKey = value; }
        }

        [XmlAttribute]
        public string LabelKey
        {
            get
            {
                if (string.IsNullOrEmpty(labelKey))
                {
                    // This is the same prefix used by GraphSelectorOption, so group and option Ids
                    // share one label key space. Id "A" gives "String.Graph.Options.A.Label".
                    labelKey = StringPrefix + Id + LabelSuffix;
                }

                return labelKey;
            }

            set { labelKey = value; }
        }

        [XmlAttribute]
        public string DescriptionKey
        {
            get
            {
                if (string.IsNullOrEmpty(descriptionKey))
                {
                    descriptionKey = StringPrefix + Id + DescriptionSuffix;
                }

                return descriptionKey;
            }

            set { descriptionKey = value; }
        }

        [XmlAttribute]
        public string GraphicKey
        {
            get
            {
                if (string.IsNullOrEmpty(graphicKey))
                {
                    // Without an explicit GraphicKey, the Id itself is the graphic key.
                    graphicKey = Id;
                }

                return graphicKey;
            }

            set { graphicKey = value; }
        }

        [XmlElement("Option")]
        public List<GraphSelectorOption> Options { get; private set; }

        /// <summary>
        /// Null when the group has no "Dependency" element.
        /// </summary>
        [XmlElement("Dependency")]
        public GraphSelectorOptionGroupDependency Dependency { get; set; }
        /// <summary>
        /// Unlike the other keys, this one has no derived default: it is null when the ConditionId
        /// attribute is absent.
        /// </summary>
        [XmlAttribute("ConditionId")]
        public string CommandConditionId
        {
            get
            {
                return commandConditionId;
            }
            set
            {
                commandConditionId = value;
            }
        }

        public GraphSelectorOptionGroup()
        {
            Options = new List<GraphSelectorOption>();
            // XmlSerializer assigns only the attributes present in the XML, so a group without
            // IsEnabled stays enabled.
            IsEnabled = true;
        }
    }

    /// <summary>
    /// Carries OptionsId and Values exactly as written in the XML. Nothing shown here parses or
    /// validates them.
    /// </summary>
    [Serializable]
    public class GraphSelectorOptionGroupDependency
    {
        [XmlAttribute]
        public string OptionsId { get; set; }

        [XmlAttribute]
        public string Values { get; set; }
    }
}

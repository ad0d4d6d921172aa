/*
 * XML-bound description of one curve type in the graph selector, with its option groups read from
 * repeated "Options" elements. Each key property returns a value set from XML, or, if that value
 * is null or empty, builds one from Id and caches it in its backing field. Because XmlSerializer
 * reads the getters when writing, serialized output contains these derived keys too.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews
{
    [Serializable]
    public class GraphSelectorCurveType
    {
        private const string CommandPrefix = "GraphSelector.CurveType.";
        private const string CommandSuffix = "";
        private const string StringPrefix = "String.Graph.Options.CurveType.";
        private const string LabelSuffix = ".Label";
        private const string DescriptionSuffix = ".Description";

        private string commandKey;
        private string labelKey;
        private string descriptionKey;
        private string graphicKey;

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute("Command")]
        public string CommandKey
        {
            get
            {
                // The key is derived on first read and then kept, so changing Id afterwards does
                // not update it. Id "A" gives "GraphSelector.CurveType.A", and a null Id gives
                // "GraphSelector.CurveType.".
                if (string.IsNullOrEmpty(commandKey))
                {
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
                    // Id "A" gives "String.Graph.Options.CurveType.A.Label".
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
                    // With no GraphicKey attribute, the graphic key is the Id itself.
                    graphicKey = Id;
                }

                return graphicKey;
            }

            set { graphicKey = value; }
        }

        [XmlElement("Options")]
        public List<GraphSelectorOptionGroup> OptionGroups { get; private set; }

        public GraphSelectorCurveType()
        {
            // The setter is private, so XmlSerializer fills this existing list in place instead of
            // replacing it. The list is therefore never null, even with no "Options" elements.
            OptionGroups = new List<GraphSelectorOptionGroup>();
        }
    }
}

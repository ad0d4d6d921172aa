/*
 * XML-bound graph selector option whose command, label, description and graphic keys default from
 * Id. Any value supplied in XML wins, but a null or empty value is replaced by a derived key that
 * is cached on first read. Later changes to Id are not reflected once a key has been read.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews
{
    [Serializable]
    public class GraphSelectorOption
    {
        private const string CommandPrefix = "GraphSelector.Options.";
        private const string CommandSuffix = "";
        private const string StringPrefix = "String.Graph.Options.";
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
                // Id "A" gives "GraphSelector.Options.A".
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
                // Uses the same "String.Graph.Options." prefix as GraphSelectorOptionGroup, so an
                // option and a group with equal Ids derive the same label key. Id "A" gives
                // "String.Graph.Options.A.Label".
                if (string.IsNullOrEmpty(labelKey))
                {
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
                    // Id "A" gives "String.Graph.Options.A.Description".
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
    }
}

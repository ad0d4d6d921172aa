/*
 * XML-serializable list of blacklisted feature ids. Because the array carries XmlElement, each
 * FeatureItem element with its Id attribute sits directly inside BlacklistOfFeatures, without an
 * extra wrapper element.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Serializable]
    public class InstrumentSelectionConfiguration
    {
        [XmlElement("BlacklistOfFeatures")]
        public BlacklistOfFeatures BlacklistOfFeatures { get; set; }
    }

    [Serializable]
    public class BlacklistOfFeatures
    {
        [XmlElement("FeatureItem")]
        public FeatureItem[] Items { get; set; }
    }

    [Serializable]
    public class FeatureItem
    {
        [XmlAttribute]
        public string Id { get; set; }
    }
}

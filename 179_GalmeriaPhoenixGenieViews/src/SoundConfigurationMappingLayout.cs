/*
 * XML root "SoundConfigurationMapping" with repeated "SoundMapping" elements, each pairing a Key
 * attribute with a SoundId attribute. The mapping list is created in the constructor, so it is
 * empty rather than null when no mappings are present.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews
{
    [Serializable]
    [XmlRoot("SoundConfigurationMapping")]
    public class SoundConfigurationMappingLayout
    {
        public SoundConfigurationMappingLayout()
        {
            Mappings = new List<SoundMappingLayout>();
        }

        [XmlElement("SoundMapping")]
        public List<SoundMappingLayout> Mappings { get; private set; }
    }

    [Serializable]
    public class SoundMappingLayout
    {
        /// <summary>
        /// Stored as given. Nothing here checks that keys are unique.
        /// </summary>
        [XmlAttribute("Key")]
        public string Key { get; set; }

        [XmlAttribute("SoundId")]
        public string SoundId { get; set; }
    }
}

/*
 * Reads noise-suppression classification data from XML through the XmlSerializer path of
 * Phoenix.Serialize, then looks up the classification for a single variant.
 */
using System.Linq;
using System.Xml.Linq;
using Phoenix.Serialize;

namespace Galmeria.Phoenix.BusinessLogic
{
    public static class NoiseSuppressionClassificationDataExtensions
    {
        public const string ComponentName = "Common";

        public const string DocumentName = "NoiseSuppressionClassificationData";

        public static NoiseSuppressionClassificationData Deserialize(XElement element)
        {
            return Serialization.FromXml<NoiseSuppressionClassificationData>(element.CreateReader(), new SerializationOptions { UseXmlSerializer = true });
        }

        /// <summary>
        /// Single needs exactly one entry for the variant. No matching entry, or two entries for
        /// the same variant, throws InvalidOperationException.
        /// </summary>
        public static NoiseSuppressionVariantClassification Classify(this NoiseSuppressionClassificationData data, NoiseSuppressionVariant variant)
        {
            return data.Entries.Single(entry => entry.Variant == variant).Classification;
        }
    }
}

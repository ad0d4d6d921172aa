/*
 * Classifies noise suppression variants using classification data read from component
 * configuration. The data is not read at construction. The first Classify call loads the
 * "NoiseSuppressionClassificationData" document from the "Common" configuration and deserializes
 * it. Lazy then caches the result, and every later call reuses it.
 */
using System;
using System.Xml.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(new[] { typeof(INoiseSuppressionVariantClassifier) }, IsSingleton = true)]
    internal class NoiseSuppressionVariantClassifier : INoiseSuppressionVariantClassifier
    {
        private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;
        private readonly Lazy<NoiseSuppressionClassificationData> noiseSuppressionVariantClassificationData;

        [ImportingConstructor]
        public NoiseSuppressionVariantClassifier(Lazy<IQueryComponentConfiguration> componentConfiguration)
        {
            this.componentConfiguration = componentConfiguration;
            // Lazy with a factory and the default mode builds the data once, even under concurrent
            // first calls. If the factory throws, that exception is cached and thrown again on
            // each later Classify.
            this.noiseSuppressionVariantClassificationData = new Lazy<NoiseSuppressionClassificationData>(this.CreateClassificationData);
        }

        public NoiseSuppressionVariantClassification Classify(NoiseSuppressionVariant variant)
        {
            return this.noiseSuppressionVariantClassificationData.Value.Classify(variant);
        }

        private NoiseSuppressionClassificationData CreateClassificationData()
        {
            XElement document = this.componentConfiguration.Value.GetConfigurationDocument("Common", "NoiseSuppressionClassificationData");
            return NoiseSuppressionClassificationDataExtensions.Deserialize(document);
        }
    }
}

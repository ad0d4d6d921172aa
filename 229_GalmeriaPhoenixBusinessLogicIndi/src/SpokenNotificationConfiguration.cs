/*
 * Reads the indicator-demonstration configuration documents through IQueryComponentConfiguration
 * and exposes them as lookups: indicator data by id, demo durations by notification name,
 * offset-level selector items, and spoken languages with their codes. Each loader fetches one
 * named document under "IndicatorDemonstrationManager" and walks the children of a single element.
 * Languages are loaded eagerly in the constructor, which also fills both language/code
 * dictionaries, so any failure there aborts construction. The other loaders run only when their
 * Lazy value or NotificationDuration is first read.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
    [Export(typeof(SpokenNotificationConfiguration), IsSingleton = true)]
    public class SpokenNotificationConfiguration : ILoggable
    {
        [NotNull] private readonly IQueryComponentConfiguration componentConfiguration;

        /// <summary>
        /// Backs NotificationDuration; the document is read on the first access of that property,
        /// not at construction.
        /// </summary>
        [NotNull] private readonly Lazy<IReadOnlyDictionary<string, int>> notificationDuration;


        [ImportingConstructor]
        public SpokenNotificationConfiguration(IQueryComponentConfiguration componentConfiguration,
            [Instance(IsOptional = true)] ILogging<SpokenNotificationConfiguration> logging = null)
        {
            Logging = logging;
            this.componentConfiguration = componentConfiguration;
            IndicatorDataMapping = new Lazy<IReadOnlyDictionary<string, IndicatorData>>(LoadIndicatorDataMapping);
            notificationDuration = new Lazy<IReadOnlyDictionary<string, int>>(LoadNotificationDuration);

            // Runs immediately rather than inside the Lazy, so LanguageToCodeMapper and
            // CodeToLanguageMapper are set before the constructor returns and read errors surface
            // here.
            var languages = LoadSpokenNotificationLanguages();
            // ReSharper disable once ConvertToLambdaExpression, requires C#10
            SpokenNotificationLanguages = new Lazy<IEnumerable<string>>(() =>
               {
                   return languages;
               });
            SpokenNotificationOffsetLevels = new Lazy<IEnumerable<string>>(LoadSpokenNotificationOffsetLevels);
        }




        [CanBeNull] public ILogging Logging { get; }
        public Lazy<IReadOnlyDictionary<string, IndicatorData>> IndicatorDataMapping { get; }
        public Lazy<IEnumerable<string>> SpokenNotificationLanguages { get; }
        public Lazy<IEnumerable<string>> SpokenNotificationOffsetLevels { get; }
        public IReadOnlyDictionary<string, int> NotificationDuration => notificationDuration.Value;

        /// <summary>
        /// Assigned only by LoadSpokenNotificationLanguages; keys are language names and values are
        /// language codes, while CodeToLanguageMapper holds the reverse.
        /// </summary>
        public Dictionary<string, string> LanguageToCodeMapper { get; private set; }
        public Dictionary<string, string> CodeToLanguageMapper { get; private set; }


        private IReadOnlyDictionary<string, IndicatorData> LoadIndicatorDataMapping()
        {
            var xRoot = componentConfiguration.GetConfigurationDocument("IndicatorDemonstrationManager", "Configuration");
            var inElement = xRoot.Element("IndicatorDataMapping");
            var mapping = new Dictionary<string, IndicatorData>();
            // Every child needs HalIndicatorName, Time, IsVisual and Id attributes, and a
            // duplicate Id makes Add throw; only ForceStop may be absent and then defaults to
            // false.
            foreach (var xIndicator in inElement!.Elements())
            {
                // A child with Id="A", HalIndicatorName="H", Time="5" and IsVisual="true" becomes
                // IndicatorData("H", 5, true, false) under key "A".
                var data = new IndicatorData(xIndicator.Attribute("HalIndicatorName")!.Value,
                    int.Parse(xIndicator.Attribute("Time")!.Value), bool.Parse(xIndicator.Attribute("IsVisual")!.Value),
                    bool.Parse(xIndicator.Attribute("ForceStop")?.Value ?? "false"));
                mapping.Add(xIndicator.Attribute("Id")!.Value, data);
            }

            return mapping;
        }

        private List<string> LoadSpokenNotificationDataMapping(string xmlName)
        {
            var xRoot1 = componentConfiguration.GetConfigurationDocument("IndicatorDemonstrationManager", xmlName);
            var xMain = xRoot1.Element("SpokeNotificationConfigurationData");
            var mapping = new List<string>();
            // A missing element yields an empty list, and a child without SelectorItem adds a null
            // entry rather than being skipped.
            if (xMain != null)
            {
                foreach (var mainChild in xMain.Elements())
                {
                    var value = mainChild.Attribute("SelectorItem")?.Value;
                    mapping.Add(value);
                }
            }

            return mapping;
        }

        private IEnumerable<string> LoadSpokenNotificationLanguages()
        {
            List<(string language, string languageCode)> langPairs = new();
            try
            {
                var xRoot = componentConfiguration.GetConfigurationDocument("IndicatorDemonstrationManager",
                    "SpokenNotificationLanguages");
                var xLanguages = xRoot.Element("SpokeNotificationConfigurationData");
                if (xLanguages != null)
                {
                    // Each child becomes one (language, languageCode) pair in document order; a
                    // missing attribute leaves that member null.
                    langPairs.AddRange(xLanguages.Elements()
                        .Select(languageItem => new { languageItem, language = languageItem.Attribute("Language")?.Value })
                        .Select(t => new { t, languageCode = t.languageItem.Attribute("LanguageCode")?.Value })
                        .Select(t => (t.t.language, t.languageCode)));
                }

                // ToDictionary throws on a duplicate or null key, so repeated languages or codes
                // fail the load, and the catch below logs it.
                this.LanguageToCodeMapper = langPairs.ToDictionary(langInfo => langInfo.language, langInfo => langInfo.languageCode);
                this.CodeToLanguageMapper = langPairs.ToDictionary(langInfo => langInfo.languageCode, langInfo => langInfo.language);
                // The Select is deferred over langPairs, yielding the codes in document order each
                // time it is enumerated.
                return langPairs.Select(info => info.languageCode);
            }
            catch (Exception exception)
            {
                ((ILoggable)this).Log().Error("LoadSpokenNotificationLanguages Error reading spoken notification languages from configuration. Message: " + exception.Message);
                // Rethrows after logging, so the exception still propagates out of the
                // constructor.
                throw;
            }
        }

        private List<string> LoadSpokenNotificationOffsetLevels()
        {
            // Uses the shared SelectorItem reader against the "SpokenNotificationOffsetLevels"
            // document.
            var data = LoadSpokenNotificationDataMapping("SpokenNotificationOffsetLevels");

            return data;
        }

        private IReadOnlyDictionary<string, int> LoadNotificationDuration()
        {
            var xRoot1 = componentConfiguration.GetConfigurationDocument("IndicatorDemonstrationManager",
                "SpokenNotificationIndicator");
            var xMain = xRoot1.Element("SpokeNotificationConfigurationData");
            var dataMapping = new Dictionary<string, int>();
            if (xMain != null)
            {
                foreach (var mainChild in xMain.Elements())
                {
                    // A child with NotificationName="Low" and DemoTime="3" maps "Low" to 3; a
                    // missing DemoTime makes int.Parse throw, and a missing or repeated name makes
                    // Add throw.
                    dataMapping.Add(mainChild.Attribute("NotificationName")?.Value, int.Parse(mainChild.Attribute("DemoTime")?.Value));
                }
            }

            return dataMapping;
        }
    }
}

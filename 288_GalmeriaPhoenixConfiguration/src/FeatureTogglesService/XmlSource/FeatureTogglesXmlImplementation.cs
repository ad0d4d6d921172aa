/*
 * Answers feature toggle queries for an enum type from the XML file supplied by the file provider.
 * The first IsEnabled or IsDefined call loads the file once. Each child element of the root must
 * carry a Name that parses to the enum and an Enabled boolean, and these pairs go into a
 * dictionary that all later queries read. A missing file leaves the dictionary empty, so every
 * feature is then undefined and disabled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.FeatureTogglesService.XmlSource
{
    using Microsoft.Extensions.Logging;

    using Galmeria.Phoenix.Configuration.FeatureToggles;

    internal class FeatureTogglesXmlImplementation<TEnum> : IFeatureTogglesImplementation<TEnum> where TEnum : struct, IConvertible
    {
        private const string NameAttributeName = "Name";
        private const string EnabledAttributeName = "Enabled";

        private readonly ILoggerFactory? loggerFactory;
        private readonly IFeatureTogglesXmlFileProvider featureTogglesXmlFileProvider;

        private ILogger? logger;
        private ILogger? Logger => logger ??= loggerFactory?.CreateLogger<FeatureTogglesXmlImplementation<TEnum>>();

        /// <summary>
        /// Static, so one lock is shared by all instances with the same TEnum rather than each
        /// instance having its own.
        /// </summary>
        private static readonly object lockObject = new();

        private readonly Dictionary<TEnum, bool> featureToggles = new();
        /// <summary>
        /// Set only after a load finishes without throwing; a missing file still counts as loaded.
        /// </summary>
        private bool configurationLoaded;

        public FeatureTogglesXmlImplementation(ILoggerFactory? loggerFactory, IFeatureTogglesXmlFileProvider featureTogglesXmlFileProvider)
        {
            this.loggerFactory = loggerFactory;
            this.featureTogglesXmlFileProvider = featureTogglesXmlFileProvider;
        }

        public bool IsEnabled(TEnum featureName)
        {
            this.Logger?.LogDebug($"{nameof(IsEnabled)} method called with {nameof(featureName)} = '{featureName}'.");

            if (!this.configurationLoaded)
            {
                this.LoadConfigurationFromXmlFile();
            }

            // An undefined feature reports false instead of throwing.
            var enabled = this.featureToggles.ContainsKey(featureName) && this.featureToggles[featureName];
            this.Logger?.LogDebug($"{featureName} Enabled: {enabled}");
            return enabled;
        }

        public bool IsDefined(TEnum featureName)
        {
            this.Logger?.LogDebug($"{nameof(IsDefined)} method called with {nameof(featureName)} = '{featureName}'.");

            if (!this.configurationLoaded)
            {
                this.LoadConfigurationFromXmlFile();
            }

            return this.featureToggles.ContainsKey(featureName);
        }

        private void LoadConfigurationFromXmlFile()
        {
            if (this.configurationLoaded)
            {
                return;
            }

            // Double-checked: the outer test avoids locking once the load is done, and the inner
            // one stops a second thread from loading again after the first finishes.
            lock (lockObject)
            {
                if (this.configurationLoaded)
                {
                    return;
                }

                this.Logger?.LogDebug("{0} method called.", nameof(this.LoadConfigurationFromXmlFile));

                var xElement = this.featureTogglesXmlFileProvider.LoadFile();
                if (xElement != null)
                {
                    this.LoadConfigurationFromXElement(xElement);
                }

                // An exception above skips this line, so the next query runs the load again;
                // entries added before the failing element stay in the dictionary.
                this.configurationLoaded = true;
            }
        }

        private void LoadConfigurationFromXElement(XElement xElement)
        {
            if (xElement == null)
            {
                return;
            }

            // Every child element is read whatever its element name: for example, one with Name
            // locator and Enabled True maps the member named Locator to true.
            foreach (var enableElement in xElement.Elements())
            {
                var nameAttributeValue = this.ParseFeatureNameFromXElement(enableElement);

                var enabledAttributeValue = this.ParseFeatureEnabledFromElement(enableElement);

                // Because names are parsed ignoring case, locator and Locator count as the same
                // feature, and such a repeat is rejected instead of letting the later element win.
                if (this.featureToggles.ContainsKey(nameAttributeValue))
                {
                    var exc = new FeatureTogglesException("The same feature toggle was defined twice in the XML configuration file.");
                    this.Logger?.LogError(exc.Message, exc);
                    throw exc;
                }

                this.featureToggles[nameAttributeValue] = enabledAttributeValue;
            }
        }

        private TEnum ParseFeatureNameFromXElement(XElement xElement)
        {
            var nameAttributeValue = xElement.Attribute(NameAttributeName)?.Value;
            // Parsing ignores case, and Enum.TryParse also accepts numeric strings, so a value
            // like 7 parses even if no member has that value.
            if (Enum.TryParse<TEnum>(nameAttributeValue, true, out var featureNameInXml))
            {
                return featureNameInXml;
            }

            // The message tells a missing Name attribute apart from a value that matches no
            // member.
            var exc = new FeatureTogglesException(nameAttributeValue != null
                ? $"Invalid feature name: '{nameAttributeValue}'."
                : "Missing 'Name' attribute");
            this.Logger?.LogError(exc.Message, exc);
            throw exc;
        }

        private bool ParseFeatureEnabledFromElement(XElement xElement)
        {
            var enabledAttributeElement = xElement.Attribute(EnabledAttributeName);
            if (enabledAttributeElement == null)
            {
                var exc = new FeatureTogglesException(string.Format(CultureInfo.InvariantCulture, "'{0}' attribute not found.", EnabledAttributeName));
                this.Logger?.LogError(exc.Message, exc);
                throw exc;
            }

            // bool.TryParse accepts true or false in any casing, but not 1, 0 or yes.
            if (!bool.TryParse(enabledAttributeElement.Value, out var enabledAttributeValue))
            {
                var exc = new FeatureTogglesException(string.Format(CultureInfo.InvariantCulture, "Cannot parse value of '{0}' attribute.", EnabledAttributeName));
                this.Logger?.LogError(exc.Message, exc);
                throw exc;
            }

            return enabledAttributeValue;
        }
    }
}

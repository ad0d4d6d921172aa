using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.PortfolioConfiguration
{
    /// <summary>
    /// Represents the current market configuration for a given internal instrument model or product.
    /// </summary>
    internal class MarketConfiguration
    {
        /// <summary>
        /// Gets or sets the style configurations.
        /// </summary>
        /// <value>The style configurations.</value>
        private StyleConfiguration[] StyleConfigurations { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the active feature should be stored on style. If <c>false</c> it should be stored on instrument.
        /// </summary>
        /// <value><c>true</c> if the active feature should be stored on style; otherwise, <c>false</c>.</value>
        public bool ShouldDelayedActivateStyleOnly { get; set; }


        /// <summary>
        /// Gets the configurable features.
        /// </summary>
        /// <value>The configurable features.</value>
        public IEnumerable<string> ConfigurableFeatures { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MarketConfiguration"/> class.
        /// </summary>
        /// <param name="internalInstrumentModel">The internal instrument model.</param>
        /// <param name="marketConfigurationDocument">The market configuration document.</param>
        public MarketConfiguration(string internalInstrumentModel, XElement marketConfigurationDocument)
        {
            Initialize(internalInstrumentModel, null, marketConfigurationDocument);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="MarketConfiguration"/> class.
        /// </summary>
        /// <param name="internalInstrumentModel">The internal instrument model.</param>
        /// <param name="styleFilter">
        /// Only the styles listed, if any, are included. If <b>null</b> no filter is applied.
        /// </param>
        /// <param name="marketConfigurationDocument">The market configuration document.</param>
        public MarketConfiguration(string internalInstrumentModel, IEnumerable<string> styleFilter, XElement marketConfigurationDocument)
        {
            Initialize(internalInstrumentModel, styleFilter, marketConfigurationDocument);
        }

        /// <summary>
        /// Initializes the specified internal instrument model.
        /// </summary>
        /// <param name="internalInstrumentModel">The internal instrument model.</param>
        /// <param name="styleFilter">
        /// Only the styles listed, if any, are included. If <b>null</b> no filter is applied.
        /// </param>
        /// <param name="marketConfigurationDocument">The market configuration document.</param>
        private void Initialize(string internalInstrumentModel, IEnumerable<string> styleFilter, XElement marketConfigurationDocument)
        {
            // Reset first, so an unknown model leaves no styles. Every lookup then returns null,
            // and IsDisabled returns true.
            StyleConfigurations = Array.Empty<StyleConfiguration>();
            // SingleOrDefault throws if the model appears twice. A model element without an Id
            // throws NullReferenceException.
            var styleConfigurations = marketConfigurationDocument.Elements("InternalInstrumentModel")
                .SingleOrDefault(pm => pm.Attribute("Id").Value == internalInstrumentModel);
            if (styleConfigurations != null)
            {
                // An empty, non-null filter excludes every style. Each style needs Id,
                // IsDetectable, Selectable and DelayedActivate, or the mapping throws.
                StyleConfigurations = styleConfigurations.Elements("Style")
                    .Where(configuredStyle => styleFilter == null || styleFilter.Any(style => style == configuredStyle.Attribute("Id").Value))
                    .Select(style => new StyleConfiguration
                    {
                        Style = style.Attribute("Id").Value,
                        IsDetectable = style.Attribute("IsDetectable").Value == "true",
                        SelectableFeatures = style.Element("Selectable").Value.Split(',')
                            .Select(f => f.Trim()).Where(f => !string.IsNullOrEmpty(f)).ToArray(),
                        DelayedActivatedFeatures = style.Element("DelayedActivate").Value.Split(',')
                            .Select(f => f.Trim())
                            .Where(f => !string.IsNullOrEmpty(f))
                            .ToArray()
                    })
                    .ToArray();

                // The attribute is required when the model is found. If the model is absent, this
                // value stays at its default of false.
                ShouldDelayedActivateStyleOnly = styleConfigurations.Attribute("DelayedActivationMode").Value == "Style";
            }

            // Read even when the model is absent. Unlike the style lists, items are neither
            // trimmed nor filtered, so empty text gives one empty string. A missing element
            // throws.
            ConfigurableFeatures = marketConfigurationDocument.Element("ConfigurableFeatures").Value.Split(',');
        }

        /// <summary>
        /// Gets the style configuration or <c>null</c>.
        /// </summary>
        /// <param name="style">The style.</param>
        /// <returns>StyleConfiguration or <c>null</c>.</returns>
        private StyleConfiguration GetStyleConfiguration(string style)
        {
            // Throws if two styles share the same Id.
            return StyleConfigurations.SingleOrDefault(configuredStyle => configuredStyle.Style == style);
        }

        /// <summary>
        /// Gets the selectable features for the specified style.
        /// </summary>
        /// <param name="style">The style.</param>
        /// <returns>An array containing the string representations of the selectable features.</returns>
        public string[] GetSelectableFeatures(string style)
        {
            // Returns the stored array itself, not a copy, so changes made by a caller show up in
            // later calls.
            return GetStyleConfiguration(style)?.SelectableFeatures ?? Array.Empty<string>();
        }

        /// <summary>
        /// Gets the delayed activated features.
        /// </summary>
        /// <param name="style">The style.</param>
        /// <returns>An array containing the string representations of the delayed activated features.</returns>
        public string[] GetDelayedActivatedFeatures(string style)
        {
            return GetStyleConfiguration(style)?.DelayedActivatedFeatures ?? Array.Empty<string>();
        }

        /// <summary>
        /// Gets all delayed activated features.
        /// </summary>
        /// <returns>The delayed activated features as key value pairs. Key is style.</returns>
        public IEnumerable<KeyValuePair<string, string[]>> GetDelayedActivatedFeatures()
        {
            // Evaluated lazily. Styles without delayed-activated features are omitted.
            return StyleConfigurations.Where(x => x.DelayedActivatedFeatures.Any()).Select(x => new KeyValuePair<string, string[]>(x.Style, x.DelayedActivatedFeatures));
        }
        /// <summary>
        /// Determines whether the specified style is detectable.
        /// </summary>
        /// <param name="style">The style.</param>
        /// <returns><c>true</c> if the specified style is detectable; otherwise, <c>false</c>.</returns>
        public bool IsDetectable(string style)
        {
            return GetStyleConfiguration(style)?.IsDetectable ?? false;
        }

        /// <summary>
        /// Determines whether the specified style is disabled.
        /// </summary>
        /// <param name="style">The style.</param>
        /// <returns><c>true</c> if the specified style is disabled; otherwise, <c>false</c>.</returns>
        public bool IsDisabled(string style)
        {
            // An unknown style counts as disabled.
            var configuration = GetStyleConfiguration(style);
            if (configuration == null)
            {
                return true;
            }

            // A known style is disabled only when it has no selectable features, no
            // delayed-activated features and is not detectable.
            return configuration.SelectableFeatures.Length == 0 && configuration.DelayedActivatedFeatures.Length == 0 && !configuration.IsDetectable;
        }

        /// <summary>
        /// Represents a style configuration entry on the <see cref="MarketConfiguration"/>class.
        /// </summary>
        private class StyleConfiguration
        {
            /// <summary>
            /// Gets or sets the style the configuration concerns.
            /// </summary>
            public string Style { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the style is detectable.
            /// </summary>
            /// <value><c>true</c> if [is detectable]; otherwise, <c>false</c>.</value>
            public bool IsDetectable { get; set; }

            /// <summary>
            /// Gets or sets an array containing the available selectable feature guids.
            /// </summary>
            /// <value>An array containing the available selectable feature guids.</value>
            public string[] SelectableFeatures { get; set; }

            /// <summary>
            /// Gets or sets an array containing the delayed activated feature guids.
            /// </summary>
            /// <value>An array containing the delayed activated feature guids.</value>
            public string[] DelayedActivatedFeatures { get; set; }
        }
    }
}

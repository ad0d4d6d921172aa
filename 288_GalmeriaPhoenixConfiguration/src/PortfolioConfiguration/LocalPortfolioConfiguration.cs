using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;

namespace Galmeria.Phoenix.Configuration.PortfolioConfiguration
{
    /// <summary>
    /// This class is the local document to handle product style features that are configured as
    /// selectable or disabled locally on the specific PC.
    /// </summary>
    /// <remarks>
    /// The XML takes the form of:
    /// <code>
    /// <![CDATA[
    /// <LocalPortfolioConfiguration Version="2.0">
    ///   <AvailableInternalInstrumentModels>
    ///     <InternalInstrumentModel>Thrive 7</InternalInstrumentModel>
    ///   </AvailableInternalInstrumentModels>
    ///   <Selectable InternalInstrumentModel="Thrive 7" Style="Thrive 7 DA">AAA</Selectable>
    ///   <Disabled InternalInstrumentModel="Thrive 7" Style="Thrive 7 DA">BBB</Disabled>
    /// </LocalPortfolioConfiguration>
    /// ]]>
    /// </code>
    /// </remarks>
    /// <example>
    /// How to get the local configuration for a given product model and style:
    /// <code>
    /// <![CDATA[
    /// var config = new LocalPortfolioConfiguration("path_to_local_config", loggerFactory);
    /// var style1Config = config.GetStyleConfiguration("Thrive 5", "Thrive 5 A");
    /// // Property StyleConfiguration on style1Config after local configuration,
    /// // in this example, could look like this:
    /// //   Selectable "BBB"
    /// //   Disabled "AAA"
    /// var style2Config = config.GetStyleConfiguration("Roger", "Roger CROS");
    /// // Property StyleConfiguration on style2Config after local configuration,
    /// // in this example, could look like this:
    /// //   Selectable "All"
    /// ]]>
    /// </code>
    /// </example>
    internal class LocalPortfolioConfiguration
    {
        private readonly ILoggerFactory loggerFactory;

        private ILogger logger;
        private XElement localDocumentCache;

        /// <summary>
        /// Gets the logger.
        /// </summary>
        private ILogger Logger => logger ??= loggerFactory?.CreateLogger<LocalPortfolioConfiguration>();

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalPortfolioConfiguration"/> class.
        /// </summary>
        /// <param name="localPortfolioConfigurationPath">The path to the local configuration document.</param>
        /// <param name="loggerFactory">The logger factory.</param>
        public LocalPortfolioConfiguration(string localPortfolioConfigurationPath, ILoggerFactory loggerFactory)
        {
            // Nothing is read here. The file is opened on the first use of LocalDocument.
            LocalPortfolioConfigurationPath = localPortfolioConfigurationPath;
            this.loggerFactory = loggerFactory;
        }

        /// <summary>
        /// Gets the available internal instrument models or <c>null</c> if no models are found.
        /// </summary>
        /// <value>The available internal instrument models or <c>null</c> if no models are found.</value>
        public string[] AvailableInternalInstrumentModels
        {
            get
            {
                // Returns null, not an empty array, when the section is absent. An empty section
                // gives an empty array.
                var modelsElement = LocalDocument.Element(nameof(AvailableInternalInstrumentModels));
                return modelsElement?.Elements("InternalInstrumentModel")
                    .Select(pm => pm.Value).ToArray();
            }
        }

        /// <summary>
        /// Gets the (Product) market portfolio configuration GUID or <c>null</c> if attribute does not exist.
        /// </summary>
        /// <value>The market portfolio configuration GUID or <c>null</c> if attribute does not exist.</value>
        public string MarketPortfolioConfigurationGuid => LocalDocument.Attribute(nameof(MarketPortfolioConfigurationGuid))?.Value;

        /// <summary>
        /// Gets the local portfolio configuration path.
        /// </summary>
        /// <value>The local portfolio configuration path.</value>
        private string LocalPortfolioConfigurationPath { get; }

        /// <summary>
        /// Gets the local document.
        /// </summary>
        /// <value>The local document.</value>
        private XElement LocalDocument
        {
            get
            {
                // Loaded once per instance, so later changes to the file are not seen. The
                // document starts as an empty version 2.0 element, so a missing, unreadable or
                // unsupported file yields an empty configuration.
                if (localDocumentCache == null)
                {
                    // Create empty element
                    localDocumentCache = new XElement(nameof(LocalPortfolioConfiguration),
                        new XAttribute("Version", "2.0"));

                    if (File.Exists(LocalPortfolioConfigurationPath))
                    {
                        try
                        {
                            var fileData = EncryptionDecryption.Decrypt(LocalPortfolioConfigurationPath);
                            if (fileData != null)
                            {
                                // No version => Version 0
                                if (fileData.Attribute("Version") == null)
                                {
                                    // The version 0 result carries Version 1.0 and is passed
                                    // through MigrateFromVersion1 to reach version 2.0.
                                    localDocumentCache = MigrateFromVersion1(MigrateFromVersion0(fileData));
                                }
                                else
                                {
                                    switch (fileData.Attribute("Version").Value)
                                    {
                                        case "1.0":
                                            localDocumentCache = MigrateFromVersion1(fileData);
                                            break;
                                        // "2.x" is accepted as is. Any other version, such as
                                        // "3.0" or an unparsable value, is dropped in favour of
                                        // the empty 2.0 document. The file itself is left in place
                                        // until the next Save overwrites it.
                                        default:
                                            // Check if Major version is 2, then accept.
                                            if (Version.TryParse(fileData.Attribute("Version").Value, out var version) && version.Major == 2)
                                            {
                                                localDocumentCache = fileData;
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Only exceptions reach this point. A file with an unsupported version
                            // is neither logged nor renamed.
                            Logger?.LogError(exception, "Failed to load {LocalPortfolioConfigurationPath}", LocalPortfolioConfigurationPath);

                            // File is most likely corrupted (deleted) - ignore and cleanup
                            // Backup to avoid corrupt configuration being overwritten, but kept for diagnostic purposes.
                            // Name it .bak to avoid confusion with files to load or save.
                            try
                            {
                                // For example, "local.enc" becomes "local_yyyyMMdd_HHmmss.bak".
                                // Only a path containing ".enc" gets a different name.
                                File.Move(LocalPortfolioConfigurationPath, LocalPortfolioConfigurationPath.Replace(".enc", "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".bak"));
                            }
                            catch (Exception ex)
                            {
                                Logger?.LogError(ex, "Failed to backup {LocalPortfolioConfigurationPath}", LocalPortfolioConfigurationPath);
                            }
                        }
                    }
                }

                return localDocumentCache;
            }
        }

        /// <summary>
        /// Migrates from document version 0 to 1.
        /// </summary>
        /// <param name="originalDocument">The original document.</param>
        /// <returns></returns>
        private static XElement MigrateFromVersion0(XElement originalDocument)
        {
            // Previously everything was nested inside <ProductModel Id="...">
            // and only these two were supported in version 0.
            var sectionsToConvert = new[] { "Disabled", "Selectable" };


            var upgradedDocument = new XElement(nameof(LocalPortfolioConfiguration),
                new XAttribute("Version", "1.0"));

            // In version 0, each ProductModel element nested in a section becomes its own entry
            // with Style "All". No element text is carried over, so each entry reads back as all
            // features. A ProductModel without an Id throws, which the loader catches.
            var sections = originalDocument.Elements()
                .Where(node => sectionsToConvert.Contains(node.Name.LocalName))
                .SelectMany(section => section.Elements("ProductModel")
                    .Select(internalInstrumentModel => new XElement(section.Name.LocalName,
                        new XAttribute("ProductModel", internalInstrumentModel.Attribute("Id").Value),
                        new XAttribute("Style", "All"))));

            // The query is lazy and runs both here and in Add. Its exceptions therefore surface
            // inside the loader's try block.
            if (sections.Any())
            {
                upgradedDocument.Add(sections);
            }

            return upgradedDocument;
        }

        /// <summary>
        /// Migrates from document version 1 to 2.
        /// </summary>
        /// <param name="originalDocument">The original document.</param>
        /// <returns></returns>
        private static XElement MigrateFromVersion1(XElement originalDocument)
        {
            var sectionsToConvert = new[] { "Disabled", "Selectable" };

            var upgradedDocument = new XElement(nameof(LocalPortfolioConfiguration),
                new XAttribute("Version", "2.0"));

            // A missing ProductModel or Style attribute throws NullReferenceException. The loader
            // catches it and moves the file aside.
            var sections = originalDocument.Elements()
                .Where(node => sectionsToConvert.Contains(node.Name.LocalName))
                .Select(element => new XElement(element.Name.LocalName,
                    new XAttribute("InternalInstrumentModel", element.Attribute("ProductModel").Value.Replace("ProductModel", "InternalInstrumentModel")),
                    new XAttribute("Style", element.Attribute("Style").Value),
                    string.IsNullOrEmpty(element.Value) ? null : element.Value
                    ));

            if (sections.Any())
            {
                upgradedDocument.Add(sections);
            }

            return upgradedDocument;
        }

        /// <summary>
        /// Regenerates the available internal instrument models section.
        /// </summary>
        /// <param name="internalInstrumentModels">The available instrument internal models.</param>
        /// <param name="marketPortfolioConfigurationGuid">The market portfolio configuration GUID.</param>
        /// <remarks>
        /// Existing configurations are deleted.
        /// </remarks>
        public void RegenerateAvailableInternalInstrumentModelsSection(IEnumerable<string> internalInstrumentModels, string marketPortfolioConfigurationGuid)
        {
            // A new section is placed first. On a later call the existing section is emptied in
            // place, keeping its position.
            if (LocalDocument.Element(nameof(AvailableInternalInstrumentModels)) == null)
            {
                LocalDocument.AddFirst(new XElement(nameof(AvailableInternalInstrumentModels)));
            }
            else
            {
                // RemoveAll clears the section's attributes as well as its children.
                LocalDocument.Element(nameof(AvailableInternalInstrumentModels))?.RemoveAll();
            }

            LocalDocument.Element(nameof(AvailableInternalInstrumentModels)).Add(
                internalInstrumentModels.Select(pm => new XElement("InternalInstrumentModel", pm)));

            // Setting an attribute Value to null throws ArgumentNullException, so the GUID must
            // not be null.
            if (LocalDocument.Attribute(nameof(MarketPortfolioConfigurationGuid)) == null)
            {
                LocalDocument.Add(new XAttribute(nameof(MarketPortfolioConfigurationGuid), string.Empty));
            }

            LocalDocument.Attribute(nameof(MarketPortfolioConfigurationGuid)).Value = marketPortfolioConfigurationGuid;

            // Saves the whole document, including entries added by AddStyleConfiguration that were
            // not yet saved.
            Save();
        }

        /// <summary>
        /// Adds application configurations to the local document, but does not save the document.
        /// </summary>
        /// <param name="internalInstrumentModel">The internal instrument model to configure.</param>
        /// <param name="style">The style that has selectable features.</param>
        /// <param name="configuration">The configuration.</param>
        public void AddStyleConfiguration(string internalInstrumentModel, string style, StyleConfiguration configuration)
        {
            // Any state other than Selectable is written as Disabled.
            var configName = configuration.State == StyleConfiguration.ActivationState.Selectable
                ? "Selectable"
                : "Disabled";

            // The == here compares Features by reference, so only the two static instances are
            // written without text. A new instance holding {"All"} is written as text "All" and
            // reads back as a single feature named "All". For example, {"A","B"} is written as
            // "A,B". Entries are appended, never merged or deduplicated.
            var value = configuration == StyleConfiguration.AllFeaturesSelectable || configuration == StyleConfiguration.AllFeaturesDisabled
                ? null
                : string.Join(",", configuration.Features).TrimEnd(',');

            LocalDocument.Add(
                new XElement(configName, value,
                    new XAttribute("InternalInstrumentModel", internalInstrumentModel),
                    new XAttribute("Style", style)));
        }

        /// <summary>
        /// Gets the style configuration for the the specified internal instrument model and style.
        /// </summary>
        /// <param name="internalInstrumentModel">The product model to get the configuration for.</param>
        /// <param name="style">The variant to get the configuration for.</param>
        /// <returns>The configuration for the product variant.</returns>
        public IEnumerable<StyleConfiguration> GetStyleConfiguration(string internalInstrumentModel, string style)
        {
            // The query is lazy and re-evaluated against the current document on each enumeration.
            // Entries for the exact style and for "All" both match, in document order, so one
            // style can yield several results.
            var configurations = LocalDocument.Elements()
                .Where(e =>
                    e.Attribute("InternalInstrumentModel")?.Value == internalInstrumentModel &&
                    (e.Attribute("Style")?.Value == style || e.Attribute("Style")?.Value == "All") &&
                    (e.Name.LocalName == "Selectable" || e.Name.LocalName == "Disabled"))
                .Select(CreateStyleConfigurationFromXElement);

            return configurations;
        }

        private StyleConfiguration CreateStyleConfigurationFromXElement(XElement entry)
        {
            // Empty text means all features. This mirrors AddStyleConfiguration writing null for
            // the static instances.
            if (string.IsNullOrEmpty(entry.Value))
            {
                return entry.Name.LocalName == "Selectable"
                    ? StyleConfiguration.AllFeaturesSelectable
                    : StyleConfiguration.AllFeaturesDisabled;
            }

            // Blank items are kept, so "A,,B" gives "A", "", "B".
            return new StyleConfiguration
            {
                State = entry.Name.LocalName == "Selectable"
                    ? StyleConfiguration.ActivationState.Selectable
                    : StyleConfiguration.ActivationState.Disabled,
                Features = entry.Value
                    .Split(',')
                    .Select(f => f.Trim())
                    .ToArray()
            };
        }

        /// <summary>
        /// Saves the local document to disk.
        /// </summary>
        public bool Save()
        {
            try
            {
                // A failure returns false and may leave a partial file on disk.
                EncryptionDecryption.Encrypt(LocalDocument, LocalPortfolioConfigurationPath);
                return true;
            }
            catch (Exception e)
            {
                Logger?.LogError(e, "Failed to save {LocalPortfolioConfigurationPath}", LocalPortfolioConfigurationPath);
                // Silently continue
                return false;
            }
        }

        /// <summary>
        /// Represents a style configuration entry on the <see cref="LocalPortfolioConfiguration"/>class.
        /// </summary>
        /// <remarks>
        /// This also contains the list of delayed activated features.
        /// </remarks>
        public class StyleConfiguration
        {
            /// <summary>
            /// Gets or sets the activation state of the features.
            /// </summary>
            /// <value>The activation state of the features.</value>
            public ActivationState State { get; set; }

            /// <summary>
            /// Defines if the features are disabled or selectable.
            /// </summary>
            public enum ActivationState
            {
                /// <summary>
                /// The features are selectable.
                /// </summary>
                Selectable,

                /// <summary>
                /// The features are disabled.
                /// </summary>
                Disabled
            }

            /// <summary>
            /// Gets or sets the feature guids of the features to select or not select.
            /// </summary>
            /// <remarks>
            /// If the content is equal <c>{ &quot;All&quot; }</c> all features are selected or disabled.
            /// </remarks>
            /// <value>An array containing the feature guids.</value>
            public string[] Features { get; set; }

            /// <summary>
            /// The configuration meaning all features should be selectable.
            /// </summary>
            public static readonly StyleConfiguration AllFeaturesSelectable = new StyleConfiguration
            {
                State = ActivationState.Selectable,
                Features = new[] { "All" }
            };

            /// <summary>
            /// The configuration meaning all features should be disabled.
            /// </summary>
            public static readonly StyleConfiguration AllFeaturesDisabled = new StyleConfiguration
            {
                State = ActivationState.Disabled,
                Features = new[] { "All" }
            };

            /// <summary>
            /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
            /// </summary>
            /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
            /// <returns><c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                if (ReferenceEquals(this, obj)) return true;
                // Types must match exactly, so a derived instance is never equal.
                if (obj.GetType() != GetType()) return false;

                return Equals((StyleConfiguration)obj);
            }

            /// <summary>
            /// Indicates whether the current object is equal to another object of the same type.
            /// </summary>
            /// <param name="other">An object to compare with this object.</param>
            /// <returns><c>true</c> if the current object is equal to the <paramref name="other"/> parameter; otherwise, <c>false</c>.</returns>
            protected bool Equals(StyleConfiguration other)
            {
                // Equals(object, object) on arrays compares references, not contents. Two
                // separately built {"All"} arrays are therefore not equal.
                return State == other.State && Equals(Features, other.Features);
            }

            /// <summary>
            /// Returns a hash code for this instance.
            /// </summary>
            /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
            public override int GetHashCode()
            {
                unchecked
                {
                    // Array.GetHashCode is reference-based, which matches the reference equality
                    // used in Equals.
                    return ((int)State * 397) ^ (Features != null ? Features.GetHashCode() : 0);
                }
            }

            /// <summary>
            /// Implements the ==.
            /// </summary>
            /// <param name="value1">The first <see cref="StyleConfiguration" />.</param>
            /// <param name="value2">The second <see cref="StyleConfiguration" />.</param>
            /// <returns>The result of the operator.</returns>
            public static bool operator ==(StyleConfiguration value1, StyleConfiguration value2)
            {
                // Static object.Equals handles null operands before calling the override.
                return Equals(value1, value2);
            }

            /// <summary>
            /// Implements the !=.
            /// </summary>
            /// <param name="value1">The first <see cref="StyleConfiguration" />.</param>
            /// <param name="value2">The second <see cref="StyleConfiguration" />.</param>
            /// <returns>The result of the operator.</returns>
            public static bool operator !=(StyleConfiguration value1, StyleConfiguration value2)
            {
                return !Equals(value1, value2);
            }
        }
    }
}

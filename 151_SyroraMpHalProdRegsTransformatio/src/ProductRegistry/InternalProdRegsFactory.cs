/*
 * Builds internal ProdRegs objects from a dictionary of HIID properties and an optional ProdRegs
 * map version. Both public Create overloads wrap their inputs in a ProdRegsMapKey and go through
 * CreateInternalProdRegs. That method takes a definition either from a bounded concurrent cache or
 * straight from CreateDefinition, then pairs it with the shared value container manager in a new
 * InternalProdRegs. CreateDefinition fetches the ProdRegs map XML from the transformation model
 * provider and resolves the version before handing both to the definition factory. On failure, the
 * HIID properties are rendered as text and put into the message of the wrapping exception.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HearingInstrumentCore.Caching;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    internal class InternalProdRegsFactory : IInternalProdRegsFactory
    {
        private readonly ITransformationModelProvider transformationModelProvider;
        private readonly IRuntimeModelProvider runtimeModelProvider;
        private readonly IProdRegsDefinitionFactory prodRegsDefinitionFactory;
        private readonly IProdRegsValueContainerManager prodRegsValueContainerManager;
        /// <summary>
        /// Created only when caching is on and null otherwise, so every read of it is guarded by
        /// enableCaching.
        /// </summary>
        private readonly ConcurrentCache<ProdRegsMapKey, IProdRegsDefinition> definitionCache;
        private readonly bool enableCaching;

        /// <summary>
        /// Public entry point; this constructor always turns the definition cache on.
        /// </summary>
        public InternalProdRegsFactory(
            ITransformationModelProvider transformationModelProvider,
            IRuntimeModelProvider runtimeModelProvider,
            IProdRegsDefinitionFactory prodRegsDefinitionFactory,
            IProdRegsValueContainerManager prodRegsValueContainerManager)
            : this(transformationModelProvider, runtimeModelProvider, prodRegsDefinitionFactory, prodRegsValueContainerManager, enableCaching: true)
        {
        }

        internal InternalProdRegsFactory(
            ITransformationModelProvider transformationModelProvider,
            IRuntimeModelProvider runtimeModelProvider,
            IProdRegsDefinitionFactory prodRegsDefinitionFactory,
            IProdRegsValueContainerManager prodRegsValueContainerManager,
            bool enableCaching)
        {
            this.transformationModelProvider = transformationModelProvider ?? throw new ArgumentNullException(nameof(transformationModelProvider));
            this.runtimeModelProvider = runtimeModelProvider ?? throw new ArgumentNullException(nameof(runtimeModelProvider));
            this.prodRegsDefinitionFactory = prodRegsDefinitionFactory ?? throw new ArgumentNullException(nameof(prodRegsDefinitionFactory));
            this.prodRegsValueContainerManager = prodRegsValueContainerManager ?? throw new ArgumentNullException(nameof(prodRegsValueContainerManager));
            this.enableCaching = enableCaching;

            // The cache is given a size of 10 and CreateDefinition as its value factory.
            const int defaultCacheSize = 10;
            this.definitionCache = enableCaching 
                ? new ConcurrentCache<ProdRegsMapKey, IProdRegsDefinition>(defaultCacheSize, CreateDefinition)
                : null;
        }

        public IInternalProdRegs Create(IReadOnlyDictionary<string, object> hiidProperties)
        {
            try
            {
                // A null version makes CreateDefinition ask the runtime model provider for the map
                // version that fits these properties.
                var definitionKey = new ProdRegsMapKey(hiidProperties, prodRegsVersion: null);
                return CreateInternalProdRegs(definitionKey);
            }
            catch (Exception exception)
            {
                // Any failure, including one from the providers or the definition factory, is
                // rethrown as InvalidOperationException with one "key: value" line per HIID
                // property and the original as inner exception; a value of an unsupported type
                // makes this formatting itself throw ArgumentException instead.
                var hiidPropertiesString = string.Join(Environment.NewLine, hiidProperties.Select(ToStringHiidProperty));
                throw new InvalidOperationException("Unable to Create internal ProdRegs for HIID properties: " + hiidPropertiesString, exception);
            }
        }

        public IInternalProdRegs Create(IReadOnlyDictionary<string, object> hiidProperties, Version version)
        {
            try
            {
                // An explicit version takes precedence over the runtime model provider's
                // compatibility information.
                var definitionKey = new ProdRegsMapKey(hiidProperties, version);
                return CreateInternalProdRegs(definitionKey);
            }
            catch (Exception exception)
            {
                var hiidPropertiesString = string.Join(Environment.NewLine, hiidProperties.Select(ToStringHiidProperty));
                throw new InvalidOperationException("Unable to Create internal ProdRegs for HIID properties: " + hiidPropertiesString, exception);
            }
        }

        private IInternalProdRegs CreateInternalProdRegs(ProdRegsMapKey definitionKey)
        {
            // With caching off the cache field is null, so the definition is rebuilt on every
            // call; in both cases a new InternalProdRegs wrapper is returned.
            IProdRegsDefinition definition = enableCaching
                ? definitionCache.GetValue(definitionKey)
                : CreateDefinition(definitionKey);
            return new InternalProdRegs(definition, prodRegsValueContainerManager);
        }

        private IProdRegsDefinition CreateDefinition(ProdRegsMapKey definitionKey)
        {
            XElement prodRegsMap = transformationModelProvider.GetProdRegsMap(definitionKey.HiidProperties);
            // Because of the ??, the runtime model provider is queried only when the key carries
            // no version, as it does for the overload without a version argument.
            Version actualProdRegsMapVersion = definitionKey.ProdRegsVersion ?? runtimeModelProvider.GetCompatibilityInformation(definitionKey.HiidProperties).ProdRegsMapVersion;
            return prodRegsDefinitionFactory.Create(prodRegsMap, actualProdRegsMapVersion);
        }

        private static string ToStringHiidValue(object? hiidValue)
        {
            // Renders a HIID value with the invariant culture, so 0.5 always prints as "0.5" and
            // an int[] {1, 2} becomes "[1, 2]"; jagged arrays start with a newline and put each
            // row on its own line, a null row printing empty; nested key/value arrays recurse
            // through ToStringHiidProperty; null becomes an empty string.
            return hiidValue switch
            {
                bool v => v.ToString(CultureInfo.InvariantCulture),
                string v => v,
                double v => v.ToString(CultureInfo.InvariantCulture),
                int v => v.ToString(CultureInfo.InvariantCulture),
                uint v => v.ToString(CultureInfo.InvariantCulture),
                DateTime v => v.ToString(CultureInfo.InvariantCulture),
                Version v => v.ToString(),
                string[] v => "[" + string.Join(", ", v) + "]",
                int[] v => "[" + string.Join(", ", v.Select(v => ToStringHiidValue(v))) + "]",
                double[] v => "[" + string.Join(", ", v.Select(v => ToStringHiidValue(v))) + "]",
                int[][] v => "\n" + "[" + string.Join("\n", v.Select(row => row != null ? "[" + string.Join(", ", row.Select(v => ToStringHiidValue(v))) + "]" : "")) + "]",
                double[][] v => "\n" + "[" + string.Join("\n", v.Select(row => row != null ? "[" + string.Join(", ", row.Select(v => ToStringHiidValue(v))) + "]" : "")) + "]",
                KeyValuePair<string, object>[] v => "\n" + "[" + string.Join(",\n", v.Select(ToStringHiidProperty)) + "]",
                null => string.Empty,
                _ => throw new ArgumentException($"Value type '{hiidValue.GetType()}' is not supported")
            };
        }

        private static string ToStringHiidProperty(KeyValuePair<string, object> pair)
        {
            // For a key "Key" with value 3 this yields "Key: 3".
            return pair.Key + ": " + ToStringHiidValue(pair.Value);
        }
    }
}

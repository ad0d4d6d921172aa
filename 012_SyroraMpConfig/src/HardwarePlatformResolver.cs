/*
 * Picks the hardware platform that fits an instrument's properties from the generic model document
 * that DocumentRetrieval returns. Each platform's Variation elements are paired with the
 * instrument properties to build VariationMapping objects, and a platform matches when all of its
 * mappings are conforming. Before matching, an audiological style is added when only a style is
 * given. After matching, two rules adjust the Conforming flags: the removable-speaker allowance,
 * then the Restriction elements. ResolveHardwarePlatformSection requires exactly one matching
 * platform, while ResolveMatchingHardwarePlatformVariationMappings yields every match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Syrora.MpConfig.Extensions;
using Microsoft.Extensions.Logging;

namespace Syrora.MpConfig
{
    [Export(typeof(HardwarePlatformResolver), IsSingleton = true)]
    public class HardwarePlatformResolver
    {
        private readonly ILoggerFactory loggerFactory;
        private ILogger logger;

        /// <summary>
        /// Creates the logger on first use. With no factory injected it stays null, and the
        /// Logger?. calls then skip logging.
        /// </summary>
        private  ILogger Logger => logger ??= loggerFactory?.CreateLogger<HardwarePlatformResolver>();

        private readonly DocumentRetrieval documentRetrieval;

        [ImportingConstructor]
        public HardwarePlatformResolver(DocumentRetrieval documentRetrieval, [Instance(IsOptional = true)] ILoggerFactory loggerFactory)
        {
            this.documentRetrieval = documentRetrieval;
            this.loggerFactory = loggerFactory;
        }

        /// <exception cref="ArgumentException">
        /// Thrown when the list of properties cannot be mapped to any or more than one hardware
        /// platform (there is just one hardware platform in the generic mode that force these mapping
        /// properties)
        /// </exception>
        internal XElement ResolveHardwarePlatformSection(HearingDeviceConfiguration instrument)
        {
            var documentLookupId = documentRetrieval.GetGenericModelId(
                instrument.InternalInstrumentModel(),
                instrument.ReleasePackageVersion());

            var mappedDocument = documentRetrieval.RetrieveGenericModelDocument(documentLookupId, instrument.ReleasePackageVersion());

            // If no document is found, the null-conditional chain makes hardwarePlatforms null,
            // and the assertion below then throws the "could not be mapped" exception.
            var hardwarePlatforms = mappedDocument?.Element("HardwarePlatforms").Elements("HardwarePlatform")
                .Where(platform => MapInstrumentToHardwarePlatform(instrument.Properties, platform).All(x => x.Conforming))
                .ToArray();

            AssertOnlyOneHardwarePlatformMatch(hardwarePlatforms);

            // Single is safe at this point because the assertion has already ensured exactly one
            // element.
            return hardwarePlatforms.Single();
        }

        /// <summary>
        /// This is an iterator, so the document lookup only runs once the caller enumerates it. It
        /// yields each platform Id whose mappings all conform, together with those mappings.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, VariationMapping[]>> ResolveMatchingHardwarePlatformVariationMappings(string internalInstrumentModel, Version releasePackageVersion, IReadOnlyDictionary<string, object> properties)
        {
            var documentLookupId = documentRetrieval.GetGenericModelId(internalInstrumentModel, releasePackageVersion);
            var mappedDocument = documentRetrieval.RetrieveGenericModelDocument(documentLookupId, releasePackageVersion);
            foreach (var platform in mappedDocument?.Element("HardwarePlatforms").Elements("HardwarePlatform"))
            {
                var result = MapInstrumentToHardwarePlatform(properties, platform);
                if (result.All(x => x.Conforming))
                {
                    yield return new KeyValuePair<string, VariationMapping[]>(platform.Attribute("Id").Value, result);
                }
            }
        }

        internal VariationMapping[] MapInstrumentToHardwarePlatform(
            IEnumerable<KeyValuePair<string, object>> instrumentProperties,
            XElement platform,
            bool useStrictMatching = false)
        {
            // The exception rules run after the basic mapping because they edit the Conforming
            // flags that the mapping set.
            var mappings = MapInstrumentToHardwarePlatformVariations(AddMissingHardwarePlatformProperties(instrumentProperties), platform, useStrictMatching);
            ApplyExceptionRules(platform, ref mappings);
            return mappings;
        }

        private IEnumerable<KeyValuePair<string, object>> AddMissingHardwarePlatformProperties(IEnumerable<KeyValuePair<string, object>> properties)
        {
            // An AudiologicalStyle the caller supplies is never overridden. A style that is
            // missing or not a string leaves the properties unchanged.
            if (!properties.Any(x => x.Key == "HIPC.AudiologicalStyle"))
            {
                if (properties.SingleOrDefault(x => x.Key == "HIPC.Style").Value is string styleValue)
                {
                    // SingleOrDefault throws if two Style elements share the same Id.
                    var style = documentRetrieval.RetrieveStyleRelationsDocument().Elements("Style")
                        .SingleOrDefault(s => s.Attribute("Id").Value == styleValue);

                    if (style != null)
                    {
                        // Union keeps the original pairs and adds the derived one. For example, a
                        // style mapped to audiological style "S" adds the pair
                        // HIPC.AudiologicalStyle = "S".
                        return properties.Union(new[]
                        {
                            new KeyValuePair<string, object>("HIPC.AudiologicalStyle", style.Element("AudiologicalStyle").Attribute("Id").Value)
                        });
                    }
                }
            }

            return properties;
        }

        private static void AllowRemovableSpeakerWithoutFittingLevel(ref VariationMapping[] mappings)
        {
            // Single throws unless the platform defines exactly one HIPC.FittingLevel variation
            // and one HIPC.RemovableSpeaker variation.
            var fittingLevel = mappings.Single(x => x.Variation == "HIPC.FittingLevel");
            var removableSpeakerVariants = mappings.Single(x => x.Variation == "HIPC.RemovableSpeaker")
                .HardwarePlatformVariants;

            // A fitting level the instrument did not supply counts as conforming when the platform
            // offers a removable speaker. Setting the flag on the object found changes the entry
            // in the array.
            if (!fittingLevel.InstrumentVariant.HasValue && removableSpeakerVariants.Contains("HIPC.RemovableSpeaker.Yes"))
            {
                fittingLevel.Conforming = true;
            }
        }

        private static void ApplyHardwarePlatformRestrictions(XElement platform,
            ref VariationMapping[] mappings)
        {
            // Each Restriction element holds a comma-separated list of variant values, for example
            // "A,B".
            var restrictions = platform.Elements("Restriction")
                .Select(x => x.Value.Split(',').ToArray())
                .ToArray();

            // A restriction forbids the combination of its values. It applies only when the join
            // finds as many instrument variants as the restriction lists; for "A,B", the
            // instrument must supply both A and B, and then those mappings become nonconforming.
            foreach (var restriction in restrictions)
            {
                // Match variants to restriction
                var matchSet = ((IEnumerable<VariationMapping>)mappings).Join(
                    restriction, vm => (vm.InstrumentVariant?.Value), r => r, (vm, r) => vm).ToArray();

                // Restriction is NOT satisfied if all elements (they are subsequently matched for both resp. instr variants and resp. HW platform variants)
                if (matchSet.Length == restriction.Length)
                {
                    foreach (var match in matchSet)
                    {
                        match.Conforming = false;
                    }
                }
            }
        }

        private static VariationMapping[] MapInstrumentToHardwarePlatformVariations(IEnumerable<KeyValuePair<string, object>> instrumentProperties, XElement platform, bool useStrictMatching = false)
        {
            // Gathers each Variation Id with the Ids of its Variant children.
            var hardwarePlatformVariations = platform.Elements("Variation").Select(x =>
                new
                {
                    Name = x.Attribute("Id").Value,
                    Variants = x.Element("Variants").Elements("Variant").Attributes("Id").Select(v => v.Value).ToArray()
                }).ToArray();

            // The first projection handles a variation with no instrument property. It conforms
            // only when strict matching is off and the platform offers a single variant, so ["A"]
            // conforms and ["A","B"] does not. The second projection conforms when the property
            // value equals one of the variants.
            return hardwarePlatformVariations.LeftJoin(instrumentProperties, hwVariation => hwVariation.Name, iVariation
                => iVariation.Key,
                hwv => new VariationMapping
                {
                    HardwarePlatformVariants = hwv.Variants,
                    Conforming = !useStrictMatching && hwv.Variants.Length == 1,
                    Variation = hwv.Name,
                    InstrumentVariant = null
                },
                (hwv, iv) => new VariationMapping
                {
                    HardwarePlatformVariants = hwv?.Variants ?? Array.Empty<string>(),
                    Conforming = hwv?.Variants?.Contains(iv.Value) ?? false,
                    Variation = hwv.Name,
                    InstrumentVariant = iv
                }).ToArray();
        }

        internal void AssertOnlyOneHardwarePlatformMatch<T>(T[] hardwarePlatforms)
        {
            // A null array and an empty array are treated alike. Each error is logged before it is
            // thrown.
            if (hardwarePlatforms == null || !hardwarePlatforms.Any())
            {
                var ex = new ArgumentException("The provided arguments could not be mapped to any hardware platform. Please check the arguments and/or configuration data.");
                Logger?.LogError(ex.GetDetailedException());
                throw ex;
            }

            if (hardwarePlatforms.Length > 1)
            {
                var ex = new ArgumentException("The provided arguments could be mapped to more than one hardware platform. Additional properties are required to identify a hardware platform uniquely. Please check the arguments and/or configuration data.");
                Logger?.LogError(ex.GetDetailedException());
                throw ex;
            }
        }

        private void ApplyExceptionRules(XElement hardwarePlatform, ref VariationMapping[] mappings)
        {
            // This order lets a restriction still mark a fitting level nonconforming after the
            // speaker rule has allowed it.
            AllowRemovableSpeakerWithoutFittingLevel(ref mappings);

            ApplyHardwarePlatformRestrictions(hardwarePlatform, ref mappings);
        }
    }
}

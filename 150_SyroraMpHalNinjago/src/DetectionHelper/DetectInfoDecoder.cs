/*
 * Decodes CBOR detect data into a DetectInformation whose content depends on the integer selector
 * passed to DecodeDetectInformation. Selectors 1, 2 and 4 flatten the whole map under the Version,
 * SSM or AppState prefix and return at once. Selector 0 splits off the HIID sub-map and flattens
 * the rest, and selector 3 treats the entire map as HIID data. HIID data then yields a version
 * from key "1001", which IHiidFactory must accept before each entry becomes a physical block
 * transferred into the factory's memory map container. FlattenStructure turns nested maps into
 * dot-joined keys.
 */
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Cbor;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.Ninjago.Logical;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.DetectionHelper
{
    /// <summary>
    /// Decoder for the data Ninjago retrieves via the detect info service.
    /// </summary>
    public sealed class DetectInfoDecoder : IDetectInfoDecoder
    {
        private readonly ICborSerializer cborSerializer;
        private readonly IHiidFactory hiidFactory;

        public DetectInfoDecoder(ICborSerializer cborSerializer, IHiidFactory hiidFactory)
        {
            this.cborSerializer = cborSerializer;
            this.hiidFactory = hiidFactory;
        }

        /// <summary>
        /// Decodes the detect info bytes to their relevant object
        /// </summary>
        /// <remarks>
        /// The result will vary depending on the <paramref name="detectInfo"/> value supplied
        /// </remarks>
        /// <param name="detectData">The data to decode</param>
        /// <param name="detectInfo">The detect info definer</param>
        public async Task<DetectInformation> DecodeDetectInformation(byte[] detectData, int detectInfo)
        {
            // IsWfuInstrument is set before any branch, so every returned object carries it, early
            // returns included.
            var detectInformation = new DetectInformation { IsWfuInstrument = true };

            var detectInfoDictionariesTyped = await this.cborSerializer.DeserializeAsync(detectData).ConfigureAwait(false);
            // A mutable copy is needed because selector 0 removes the HIID entry and selector 3
            // reuses the map as HIID data; ToDictionary throws if a key repeats.
            var detectInfoDictionary = detectInfoDictionariesTyped.ToDictionary(prop => prop.Key, prop => prop.Value);

            // Any selector other than 0 to 4 leaves this map empty, so the key 1001 check below
            // throws NinjagoException.
            var hiid = new Dictionary<string, object>();
            switch (detectInfo)
            {
                case 0:
                    // A missing HIID entry throws KeyNotFoundException, and a value of any other
                    // type fails the cast.
                    hiid = (Dictionary<string, object>)detectInfoDictionary[DetectInfoKeys.HiidKey];

                    // Removing HIID first keeps its entries out of AdditionalDetectInformation.
                    detectInfoDictionary.Remove(DetectInfoKeys.HiidKey);
                    detectInformation.AdditionalDetectInformation = this.FlattenStructure(detectInfoDictionary);

                    break;
                case 3:
                    hiid = detectInfoDictionary;

                    break;
                case 1:
                    // With a prefix every flattened key starts with it, e.g. a top-level Major
                    // entry becomes Version.Major.
                    detectInformation.AdditionalDetectInformation = this.FlattenStructure(detectInfoDictionary, DetectInfoKeys.VersionKey);
                    return detectInformation;

                case 2:
                    detectInformation.AdditionalDetectInformation = this.FlattenStructure(detectInfoDictionary, DetectInfoKeys.SsmKey);
                    return detectInformation;

                case 4:
                    // The AppState prefix yields paths such as AppState.DFU.UpdateStatus, the
                    // value of DetectInfoKeys.UpdateStatusPath.
                    detectInformation.AdditionalDetectInformation = this.FlattenStructure(detectInfoDictionary, DetectInfoKeys.AppStateKey);
                    return detectInformation;
            }

            if (!hiid.TryGetValue("1001", out var rawVersion))
            {
                throw new NinjagoException("Key 1001 not found in hiid");
            }

            var version = this.cborSerializer.HiidObjectToBytes(rawVersion);
            // Only the first two elements are used, as major and minor: 2 and 5 give version 2.5;
            // fewer than two elements throw IndexOutOfRangeException.
            detectInformation.HiidVersion = new Version(version[0], version[1]);

            // An unsupported version returns the result with HiidVersion set but Variables left
            // unassigned.
            if (!this.hiidFactory.IsCompatible(detectInformation.HiidVersion, out Version _))
            {
                return detectInformation;
            }

            var container = this.hiidFactory.CreateHiidMemoryMapContainer(detectInformation.HiidVersion);
            var hiidPhysical = new PhysicalMemoryCollection();

            foreach (KeyValuePair<string, object> property in hiid)
            {
                // Each HIID key must be decimal integer text, e.g. "1001" becomes HiidKey 1001;
                // other text makes Convert.ToInt32 throw FormatException.
                var locator = new HiidNvramLocator { HiidKey = Convert.ToInt32(property.Key) };
                var data = this.cborSerializer.HiidObjectToBytes(property.Value);

                // Each block spans its whole byte payload, starting at offset 0.
                var block = new PhysicalMemoryBlock(locator, 0, data.Length, 1);
                block.InitializeDataBuffer(data);

                hiidPhysical.AddBlock(block);
            }

            // transfer logical data from HIID
            var extraHiidEntries = new[]
                                   {
                                       "hiid_pack.rf_hiid_wireless.gap_device_name",
                                       "hiid_pack.rf_hiid_wireless.software_revision_string"
                                   };

            // The transfer runs first, so the placeholder text written below replaces whatever it
            // put into those two variables.
            container.TransferPhysicalToLogical(hiidPhysical);

            // We have HIID entries that belong to service and shall not be in DIET builds (excluded in HIID Factory) and therefore Pack does not implement them.
            // Since Ninjago still relies on them we inject some placeholder data for those entries by creating them manually.
            var container2 = container.Concat(extraHiidEntries.Select(v =>
                                                                      {
                                                                          // Names the container does not define return null
                                                                          // and are dropped by the Where filter.
                                                                          if (!container.TrySelectVariable(v, out IVariable intvar))
                                                                          {
                                                                              return null;
                                                                          }

                                                                          intvar.SetTextValue("LEGACY_PLACEHOLDER");
                                                                          return intvar;
                                                                      })
                                                                    .Where(v => v != null && v.HasValue()))
                                                                    .ToArray();

            // Variables lists every container variable followed by those placeholder variables
            // that hold a value.
            detectInformation.Variables = container2;

            return detectInformation;
        }

        /// <summary>
        /// Returns null for null input; otherwise a new map whose keys join each nesting level with
        /// a dot, led by prefix when it is non-empty.
        /// </summary>
        private Dictionary<string, object> FlattenStructure(Dictionary<string, object> additionalDetectInfo, string prefix = null)
        {
            if (additionalDetectInfo == null)
            {
                return null;
            }

            var additionalDetectInfoFlat = new Dictionary<string, object>();

            void AddProperty(IReadOnlyDictionary<string, object> properties, string previousKey)
            {
                foreach (KeyValuePair<string, object> property in properties)
                {
                    // A null or empty previousKey keeps the key as is, so with no prefix {"A":
                    // {"B": 1}} becomes "A.B" = 1.
                    var newKey = string.IsNullOrEmpty(previousKey) ? property.Key : previousKey + "." + property.Key;

                    // Only values typed as IReadOnlyDictionary<string, object> are descended into;
                    // other values, lists included, are stored unchanged, and an empty nested map
                    // adds no key.
                    if (property.Value is IReadOnlyDictionary<string, object> value)
                    {
                        AddProperty(value, newKey);
                        continue;
                    }

                    // Add throws ArgumentException when two paths flatten to the same key, e.g. a
                    // top-level "A.B" beside a nested A containing B.
                    additionalDetectInfoFlat.Add(newKey, property.Value);
                }
            }

            AddProperty(additionalDetectInfo, prefix);
            return additionalDetectInfoFlat;
        }
    }
}

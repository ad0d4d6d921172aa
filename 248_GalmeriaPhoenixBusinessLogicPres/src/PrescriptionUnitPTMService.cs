/*
 * Bridges the variability model and a PrescriptionUnitMapping. It asks the model which variant a
 * device and program template offer, then translates that answer through the mapping or checks
 * whether it is available. It also picks a product-register value from an ordered range,
 * preferring the closest available value at or below the requested one. The class keeps no state
 * beyond the two injected query services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(PrescriptionUnitPTMService), IsSingleton = true)]
    internal class PrescriptionUnitPTMService
    {
        private readonly IQueryVariabilityModel queryVariabilityModel;
        private readonly IQueryVariabilityModelUtility queryVariabilityModelUtility;

        [ImportingConstructor]
        public PrescriptionUnitPTMService(IQueryVariabilityModel queryVariabilityModel, IQueryVariabilityModelUtility queryVariabilityModelUtility)
        {
            this.queryVariabilityModel = queryVariabilityModel;
            this.queryVariabilityModelUtility = queryVariabilityModelUtility;
        }

        public bool TryGetMappedVariantValue(string variation, ProgramSetup program,
            PrescriptionUnitMapping map, Galmeria.Phoenix.HipcConfiguration instrumentKey, out string mappedValue, int mapVersion = 0)
        {
            // The out value is set before any return, so it is null when no variant is found.
            mappedValue = null;

            var mpConfigValue = queryVariabilityModel.GetVariants(instrumentKey.ToHearingDeviceConfiguration(), program.ProgramTemplate, variation)
                ?.FirstOrDefault();

            // This covers both an empty variant list and a null result from GetVariants.
            if (mpConfigValue == null)
                return false;

            // The full variant name goes through the dotted-name indexer, which splits it at the
            // last dot. An unmapped variant throws instead of returning false.
            mappedValue = map[mpConfigValue, mapVersion];

            return true;
        }

        public bool TryGetSimpleBooleanVariant(string variation, string variant,
            ProgramSetup program, PrescriptionUnitMapping map,
            Galmeria.Phoenix.HipcConfiguration instrumentKey, out string mappedValue)
        {
            var booleanValue = queryVariabilityModelUtility.ContainsVariation(queryVariabilityModel, instrumentKey, program, variation, variant);

            // The containment result's string form is used as the key, looked up with map version
            // 0. A missing key throws, so false comes only from an empty mapped value.
            mappedValue = map[variation, booleanValue.ToString()];

            return !string.IsNullOrEmpty(mappedValue);
        }

        public bool IsVariantAvailable(string variation, string variant, ProgramSetup program, Galmeria.Phoenix.HipcConfiguration instrumentKey)
        {
            var contains = queryVariabilityModelUtility.SafeContainsVariation(queryVariabilityModel, instrumentKey, program, variation, variant);
            // A null answer from the model counts as unavailable.
            return (contains.HasValue && (bool)contains);
        }
        public string FindPtmValidProdRegsValue(Galmeria.Phoenix.HipcConfiguration instrumentId, ProgramSetup currentProgram, string variation, string preferredProdRegValue, 
            Dictionary<string, int> prodRegsRange, Dictionary<string, string> variantsToProdRegs)
        {
            var availableValues = queryVariabilityModelUtility.GetAvailableValues(queryVariabilityModel, instrumentId, currentProgram,
                variation, variantsToProdRegs);
            
            return FindValidProdRegsValue(preferredProdRegValue, availableValues, prodRegsRange);
        }

        public string FindValidProdRegsValue(string preferredProdRegValue, string[] availableValues, Dictionary<string, int> prodRegsRange)
        {       
            if (!prodRegsRange.ContainsKey(preferredProdRegValue)){
                throw new ArgumentException($@"Preferred ProdReg value {preferredProdRegValue} not found in range: {string.Join(", ", prodRegsRange.Keys)}",
                    nameof(preferredProdRegValue));
            }
            var desiredProdRegIndex = prodRegsRange[preferredProdRegValue];

            // The range is ordered by index, so "lower" and "higher" mean position in the range,
            // not dictionary order.
            var sortedTemplateIndex = prodRegsRange.OrderBy(kvp => kvp.Value).ToArray();
            // The closest available value at or below the preferred one is taken first, then the
            // closest above, otherwise null. With range A=0, B=1, C=2, D=3 and preferred C,
            // available {A, D} gives A, available {D} gives D, and none available gives null.
            var upToAvailable = sortedTemplateIndex.Where(p => p.Value <= desiredProdRegIndex && availableValues.Contains(p.Key)).ToArray();
            if (upToAvailable.Any()){
                return upToAvailable.Last().Key;
            }
            var fromAvailable = sortedTemplateIndex.Where(p => p.Value > desiredProdRegIndex && availableValues.Contains(p.Key)).ToArray();
            if (fromAvailable.Any()){
                return fromAvailable.First().Key;
            }
            return null;
        }
    }
}

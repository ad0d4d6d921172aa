// Own code: the two model query helpers the prescription units import and nothing implemented, written from
// their callers.
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Variant questions about a program template of an instrument.
    /// </summary>
    [Export(typeof(IQueryVariabilityModelUtility), IsSingleton = true)]
    internal sealed class QueryVariabilityModelUtility : IQueryVariabilityModelUtility
    {
        private const string CompressionConcept = "FVM.CompressionConcept";
        private const string ChannelFreeConfigurable = "FVM.CompressionConcept.ChannelFreeConfigurable";

        private static string[] Variants(IQueryVariabilityModel model, HipcConfiguration instrument, ProgramSetup program, string variation) =>
            model.GetVariants(instrument.ToHearingDeviceConfiguration(), program.ProgramTemplate, variation) ?? new string[0];

        /// <summary>The program's variants of the variation that the mapping knows, as their production-register values.</summary>
        public string[] GetAvailableValues(IQueryVariabilityModel queryVariabilityModel, HipcConfiguration hipcConfiguration,
            ProgramSetup programSetup, string ptmVariation, IDictionary<string, string> ptmToProdRegs) =>
            Variants(queryVariabilityModel, hipcConfiguration, programSetup, ptmVariation)
                .Where(ptmToProdRegs.ContainsKey).Select(variant => ptmToProdRegs[variant]).Distinct().ToArray();

        /// <summary>True when the program offers one of the variants (given by their names without the variation's).</summary>
        public bool ContainsVariation(IQueryVariabilityModel queryVariabilityModel, HipcConfiguration hipcConfiguration,
            ProgramSetup programSetup, string PTMVariation, params string[] PTMVariants) =>
            Variants(queryVariabilityModel, hipcConfiguration, programSetup, PTMVariation).Any(variant => PTMVariants.Contains(PtmStructure.Split(variant)?.Value));

        /// <summary>As <see cref="ContainsVariation"/>; null when the program has no such variation.</summary>
        public bool? SafeContainsVariation(IQueryVariabilityModel queryVariabilityModel, HipcConfiguration hipcConfiguration,
            ProgramSetup programSetup, string PTMVariation, params string[] PTMVariants) =>
            ExistsVariation(queryVariabilityModel, hipcConfiguration, programSetup, PTMVariation)
                ? ContainsVariation(queryVariabilityModel, hipcConfiguration, programSetup, PTMVariation, PTMVariants)
                : null;

        public bool ExistsVariation(IQueryVariabilityModel queryVariabilityModel, HipcConfiguration hipcConfiguration,
            ProgramSetup programSetup, string PTMVariation) =>
            Variants(queryVariabilityModel, hipcConfiguration, programSetup, PTMVariation).Length > 0;

        /// <summary>Whether the program's property of the variation is the PTM property; null when it has none.</summary>
        public bool? HasPTMProperty(IQueryVariabilityModel queryVariabilityModel, HipcConfiguration hipcConfiguration,
            ProgramSetup programSetup, string variation, PTMProperty ptmProperty = PTMProperty.FollowHelpRule)
        {
            var property = queryVariabilityModel.GetProperty(hipcConfiguration.ToHearingDeviceConfiguration(), programSetup.ProgramTemplate, variation);
            return string.IsNullOrEmpty(property) ? null : ptmProperty.IsEqual(property);
        }

        public bool HasChannelFreeCompressionConcept(IQueryVariabilityModel queryVariabilityModel, HipcConfiguration instrumentKey) =>
            queryVariabilityModel.GetVariant(instrumentKey.ToHearingDeviceConfiguration(), CompressionConcept) == ChannelFreeConfigurable;
    }

    /// <summary>
    /// The instrument model's vent diameter of the instrument.
    /// </summary>
    [Export(typeof(IQueryHipcModelUtility), IsSingleton = true)]
    internal sealed class QueryHipcModelUtility : IQueryHipcModelUtility
    {
        public double GetEquivalentVentDiameter(IQueryHipcModel queryHipcModel, HipcConfiguration hipcConfiguration) =>
            hipcConfiguration.GetEquivalentDiameter(queryHipcModel);
    }
}

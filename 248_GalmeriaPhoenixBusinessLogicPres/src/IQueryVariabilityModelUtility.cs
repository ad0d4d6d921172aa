/*
 * Helpers that ask an IQueryVariabilityModel about a named variation for one instrument
 * configuration and program setup. They differ in what they return: string arrays of available
 * values, plain bools, and nullable bools from SafeContainsVariation and HasPTMProperty, where
 * null is a third outcome callers must handle. HasPTMProperty defaults its property to
 * FollowHelpRule, and HasChannelFreeCompressionConcept needs only the instrument key.
 */
using System.Collections.Generic;
using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Phoenix.CoreContracts.Exceptions;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public interface IQueryVariabilityModelUtility
    {
        /// <summary>
        /// ptmToProdRegs is a string-to-string dictionary passed with the variation name, so each
        /// caller provides its own mapping.
        /// </summary>
        string[] GetAvailableValues(IQueryVariabilityModel queryVariabilityModel, HipcConfiguration hipcConfiguration,
            ProgramSetup programSetup, string ptmVariation, IDictionary<string, string> ptmToProdRegs);

        /// <summary>
        /// PTMVariants is a params array, so callers can pass any number of variant names,
        /// including none.
        /// </summary>
        bool ContainsVariation(IQueryVariabilityModel queryVariabilityModel, HipcConfiguration hipcConfiguration,
            ProgramSetup programSetup, string PTMVariation, params string[] PTMVariants);
        bool? SafeContainsVariation(IQueryVariabilityModel queryVariabilityModel, HipcConfiguration hipcConfiguration,
            ProgramSetup programSetup, string PTMVariation, params string[] PTMVariants);
        bool ExistsVariation(IQueryVariabilityModel queryVariabilityModel, HipcConfiguration hipcConfiguration,
            ProgramSetup programSetup, string PTMVariation);
        bool? HasPTMProperty(IQueryVariabilityModel queryVariabilityModel, HipcConfiguration hipcConfiguration,
            ProgramSetup programSetup, string variation, PTMProperty ptmProperty = PTMProperty.FollowHelpRule);

        bool HasChannelFreeCompressionConcept(IQueryVariabilityModel queryVariabilityModel,
            HipcConfiguration instrumentKey);
    }
}

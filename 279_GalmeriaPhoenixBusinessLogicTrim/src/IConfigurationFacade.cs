using System.Collections.Generic;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    /// <summary>
    /// The configuration facade is used to fetch configuration for a given TrimmerLocator.
    /// The trimmers are divided into sets that is shared by features using the trimmers.
    /// </summary>
    public interface IConfigurationFacade
	{
		//Fetches trimmers based on the full query path
        IEnumerable<TrimmerLocator> GetTrimmerLocators(string trimmerQueryPath, SystemProdRegs hiSystemConfiguration);

        //Fetches trimmers on the full query path - with no restrictions applied - used for inspection of trimmer
        IEnumerable<TrimmerLocator> GetTrimmerLocatorsWithoutRestrictions(string trimmerQueryPath, SystemProdRegs systemProdRegs);

        //Fetches the configuration for one trimmer
        TrimmerDefinition GetTrimmerDefinition(TrimmerLocator trimmerLocator);

        //Fetches related trimmers
        IEnumerable<TrimmerLocator> GetRelatedTrimmers(TrimmerLocator locator, TrimmerDefinition trimmerDefinition, HiProdRegsLocator[] prodRegsLocators, RestrictionArguments restrictionArguments);

        //Expand a general locator to a specific Trimmerlocator
        IEnumerable<TrimmerLocator> GetExpandedLocators(TrimmerLocator generalLocator, SystemProdRegs systemProdRegs, TrimmerSpec trimmerSpec, RestrictionArguments restrictionArguments);

        /// <summary>
        /// Translates a <see cref="HipcConfiguration"/> to a program linking mechanism
        /// </summary>
        /// <param name="hiKey">The HIPC configuration</param>
        /// <returns>The program linking mechanism</returns>
        string GetProgramLinkingMechanism(HipcConfiguration hiKey);

        /// <summary>
        /// Translates a <see cref="string"/> to a <see cref="ProgramLinkingConfiguration"/>
        /// </summary>
        /// <param name="linkingMechanism">The program linking mechanism</param>
        /// <returns>The program linking configuration</returns>
        ProgramLinkingConfiguration GetProgramLinkingConfiguration(string linkingMechanism);

        /// <summary>
        /// Gets the <see cref="ReadOnlyTrimmerRules"/> configuration
        /// </summary>
        /// <returns>A <see cref="ReadOnlyTrimmerRules"/> configuration</returns>
        ReadOnlyTrimmerRules GetReadOnlyTrimmerRules();

        /// <summary>
        /// Returns true if restriction applies to the hipc setup
        /// </summary>
        /// <param name="trimmerDefinition">The trimmer definition</param>
        /// <param name="arguments">The restriction data</param>
        /// <returns>True if restriction applies to the hipc setup</returns>
        bool RestrictionApplicable(TrimmerDefinition trimmerDefinition, RestrictionArguments arguments);

		/// <summary>
		/// Returns true if the restricted mode for the hipc setup is defined as read only
		/// </summary>
		/// <param name="trimmerDefinition">The trimmer definition</param>
		/// <param name="arguments">The restriction data</param>
		bool IsReadOnly(TrimmerDefinition trimmerDefinition, RestrictionArguments arguments);

		/// <summary>
		/// Returns true if the restricted mode for the hipc setup is defined as empty
		/// </summary>
		/// <param name="trimmerDefinition">The trimmer definition</param>
		/// <param name="arguments">The restriction data</param>
		bool IsEmpty(TrimmerDefinition trimmerDefinition, RestrictionArguments arguments);
	}
}

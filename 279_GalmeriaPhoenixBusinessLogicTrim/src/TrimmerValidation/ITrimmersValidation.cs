/*
 * A named validator that checks trimmers and returns a sequence of trimmer locators.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
	internal interface ITrimmersValidation
	{
		string Name { get; }

		IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments);
    }
}

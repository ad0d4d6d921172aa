/*
 * Returns the trimmer states for an array of locators, either through a configuration facade the
 * caller passes in or from the trimmer parameter alone.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerAccess
{
	internal interface ITrimmerStateAccessor
	{
		IEnumerable<TrimmerState> GetTrimmerStates(TrimmerLocator[] trimmerLocator, IConfigurationFacade config, TrimmerParameter parameter);
		IEnumerable<TrimmerState> GetTrimmerStates(TrimmerParameter trimmerParameter, TrimmerLocator[] trimmerLocator);
	}
}

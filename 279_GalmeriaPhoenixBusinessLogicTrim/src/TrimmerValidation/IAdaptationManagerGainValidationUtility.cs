/*
 * Computes new gains per program slot for one side from the adaptation step delta and mode, and
 * applies such a dictionary as the current gain.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
	internal interface IAdaptationManagerGainValidationUtility
	{
		Dictionary<ProgramSlot, double[][]> ComputeNewCurrentGain(TrimmerValidateArguments arguments, StrictSide side, double adaptationStepDelta, Mode adaptationMode);
		/// <summary>
		/// This overload also takes an explicit current progress; the other one has no progress
		/// argument.
		/// </summary>
		Dictionary<ProgramSlot, double[][]> ComputeNewCurrentGain(TrimmerValidateArguments arguments, StrictSide side, double currentProgress, double adaptationStepDelta, Mode adaptationMode);
		void EnforceCurrentGain(TrimmerValidateArguments arguments, StrictSide side, Dictionary<ProgramSlot, double[][]> currentProgramGain, Mode adaptationMode);
    }
}

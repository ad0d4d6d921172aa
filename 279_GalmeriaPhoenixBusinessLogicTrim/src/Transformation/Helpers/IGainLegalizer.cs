/*
 * Declares gain legalizing: fetching gain limits, computing a feedback limit array, and returning
 * a legalized gain matrix, each from one argument object.
 */
using Galmeria.Phoenix.BusinessLogic.Legalizer;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
	internal interface IGainLegalizer
	{
        LegalizerGainLimits GetGainLimits(GetGainLimitsArguments getGainLimitsArguments);

        double[] CalculateFeedbackLimit(GetFeedbackLimitArguments getGainLimitsArguments);

        double[][] GetLegalizedGain(GetLegalizedGainArguments getLegalizedGainArguments);
    }
}

using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Get Anti Feedback Coefficients
    /// </summary>
    internal class GetAntiFeedbackCoefficientsAction : IGenericAction
    {
        /// <summary>
        /// The action name for the Get Anti Feedback Coefficients
        /// </summary>
        public const string GetAntiFeedbackCoefficientsActionName = "GetAntiFeedbackCoefficients";

        /// <summary>
        /// Gets the action name for the Get Anti Feedback Coefficients
        /// </summary>
        public string ActionName => GetAntiFeedbackCoefficientsActionName;



        /// <summary>
        /// Prepares the inputs for the Get Anti Feedback Coefficients action
        /// </summary>
        /// <returns>Function collection</returns>
        public IReadOnlyDictionary<string, object> PrepareInputs()
        {
            // The action takes no inputs, so an empty dictionary is sent.
            return new Dictionary<string, object>();
        }


        /// <summary>
        /// Convert outputs to implementation specific object
        /// </summary>
        /// <param name="outputs">Function collection with outputs to the action</param>
        /// <returns>The action response</returns>
        public IGenericActionResponse CreateResponse(IReadOnlyDictionary<string, object> outputs)
        {
            // The indexer throws KeyNotFoundException if either key is absent; a present value
            // that is not a double array becomes null through the as cast.
            var firCoefficientsBwdResult = outputs["firCoef1"] as double[];
            var firCoefficientsFwdResult = outputs["firCoef2"] as double[];
            // The first output goes in as the front set and the second as the rear set, so
            // swapping these arguments swaps front and rear for every caller.
            return new GetAntiFeedbackCoefficientsActionResponse(firCoefficientsBwdResult, firCoefficientsFwdResult);
        }
    }
}

using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine
{
	/// <summary>
	/// Creates FunctionEvaluators from a string representation of the function. 
	/// The format of the string representation of the function is the formal FTT48 syntax.
	/// </summary>
	public interface IFunctionExecutorProvider
	{
		/// <summary>
		/// Gets the accepted function format.
		/// </summary>
		string FunctionFormat { get; }

		/// <summary>
		/// Gets a function executor object from the specified input.
		/// </summary>
		/// <param name="hiidProperties">
		/// Contains the properties that are needed to be known for compilation of the provided function.
		/// Typically dictated by the static information of the FTT.
		/// </param>
		/// <param name="functionLink">Contains the linking if the <paramref name="hiidProperties"/> and the linking to the functions itself. Is in a proprietary format.</param>
		IFunctionExecutor GetFunctionExecutor(IReadOnlyDictionary<string, object> hiidProperties, string functionLink);
	}
}

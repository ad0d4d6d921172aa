using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine
{
	/// <summary>
	/// Interface for the component that executes formulas from ECA for fitting independent functions.
	/// </summary>
	public interface IFunctionExecutor
	{
		/// <summary>
		/// Executes the function held by this function executor with the supplied input values.
		/// This method returns a dictionary that contains the return values from the supplied function.
		/// </summary>
		/// <param name="inputValues">The input values needed in the function. Key is the name of the input.</param>
		/// <returns>A dictionary containing the return property/properties and the value(s) of the return properties.</returns>
		/// <exception cref="System.ArgumentException">Key or value is null in dictionary.</exception>
		IReadOnlyDictionary<string, object> ExecuteFunction(IReadOnlyDictionary<string, object> inputValues);
	}
}

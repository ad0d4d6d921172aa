using System.Collections.Generic;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    /// <summary>
    /// Represents a proxy to the formula provider.
    /// </summary>
    public interface IFormulaProvider
    {
        /// <summary>
        /// Executes a certain formula based on the input provided and the context defined by the HIID properties.
        /// </summary>
        /// <param name="hiidProperties">The context to execute within.</param>
        /// <param name="dataflowName">The dataflow to execute.</param>
        /// <param name="formulaInput">The input to provide to the formula.</param>
        /// <returns>The formula output.</returns>
        IReadOnlyDictionary<string, object> ExecuteFormula(IReadOnlyDictionary<string, object> hiidProperties, string dataflowName, IReadOnlyDictionary<string, object> formulaInput);
    }
}

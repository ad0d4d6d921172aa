/*
 * Describes one function in a formula sequence: the dataflow it runs and the specifications for
 * its inputs and outputs. Execute checks the parameters against the input specification, has the
 * formula provider run the dataflow for the instrument, and checks the result against the output
 * specification before returning it.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    internal class EffectFormula
    {
        public string DataflowName { get; set; }

        public string FormulaName { get; }

        public ParameterSpecification FormulaInput { get; }

        public ParameterSpecification FormulaOutput { get; }

        public EffectFormula(string dataflowName, string formulaName, ParameterSpecification formulaInput, ParameterSpecification formulaOutput)
        {
            DataflowName = dataflowName;
            FormulaName = formulaName;
            FormulaInput = formulaInput;
            FormulaOutput = formulaOutput;
        }

        public IReadOnlyDictionary<string, object> Execute(IReadOnlyDictionary<string, object> parameters, IFormulaProvider formulaProvider, IReadOnlyDictionary<string, object> instrument)
        {
            FormulaInput.ValidateParameters(parameters);
            var result = formulaProvider.ExecuteFormula(instrument, DataflowName, parameters);
            FormulaOutput.ValidateParameters(result);
            return result;
        }
    }

}

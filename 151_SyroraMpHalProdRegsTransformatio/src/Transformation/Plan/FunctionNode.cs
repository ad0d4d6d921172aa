/*
 * Wraps one external function. ExecuteFunction evaluates every input parameter, hands the values
 * to the executor, checks that each declared output came back, and returns the results under keys
 * prefixed by the node name. Any failure is rethrown after being tagged with the function name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal class FunctionNode
    {
        private readonly IFunctionExecutor functionExecutor;

        public string Name { get; }

        public string Format { get; }

        public string Link { get; }

        public IEnumerable<ParameterNode> Inputs { get; }

        public IEnumerable<string> Outputs { get; }

        public FunctionNode(string name, string link, string format, IEnumerable<ParameterNode> inputs, IEnumerable<string> outputs, IFunctionExecutor functionExecutor)
        {
            this.Name = name;
            this.Format = format;
            // Null inputs or outputs become empty lists, so a function with no declared outputs
            // never fails the output check.
            this.Inputs = inputs ?? new List<ParameterNode>(0);
            this.Outputs = outputs ?? new List<string>(0);
            this.Link = link;
            this.functionExecutor = functionExecutor ?? throw new ArgumentNullException(nameof(functionExecutor));
        }

        public IReadOnlyDictionary<string, object> ExecuteFunction(IInputProvider inputProvider, IReadOnlyDictionary<string, object> functionOutputValues, ProgramSlotInfo programSlotInfo)
        {
            try
            {
                // Input names must be unique or ToDictionary throws.
                var inputValues =
                    this.Inputs.ToDictionary(p => p.Name,
                                             p => p.LookUpParameterValue(inputProvider, functionOutputValues, programSlotInfo));
                var results = this.functionExecutor.ExecuteFunction(inputValues);
                // Outputs that the executor returns but the node does not declare are still passed
                // through below.
                var missingResults = this.Outputs.Except(results.Keys).ToArray();
                if (missingResults.Any())
                {
                    throw new InvalidOperationException($"The ProdRegs Transformation Function: {this.Link} did not return the following expected Outputs: {string.Join(", ", missingResults)}");
                }
                // Keys become Name.Output; for example, node 'Gain' with output 'Level' gives
                // 'Gain.Level'.
                return results.ToDictionary(kvp => this.Name + "." + kvp.Key, kvp => kvp.Value);
            }
            catch (Exception exception)
            {
                // throw; keeps the original stack trace while the Data entry records which
                // function failed.
                exception.Data["FunctionName"] = this.Name;
                throw;
            }
        }
    }
}

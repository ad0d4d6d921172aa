/*
 * Wraps one function instance as an executor. The constructor rejects null, and each call passes
 * the input dictionary straight to that function's Execute and returns its output as is.
 */
using Galmeria.FunctionLibraryInterfaces;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.ProdRegsFunctionProvider
{
    /// <summary>
    /// Executes a single IProdRegsFunctionV1 given to the constructor.
    /// </summary>
    internal class DotNetFunctionExecutor : IFunctionExecutor
    {
        private readonly IProdRegsFunctionV1 prodRegsFunction;

        public DotNetFunctionExecutor(IProdRegsFunctionV1 prodRegsFunction)
        {
            this.prodRegsFunction = prodRegsFunction ?? throw new ArgumentNullException(nameof(prodRegsFunction), "DotNetFunctionExecutor needs an IProdRegsFunctionV1 for execution of the function.");
        }

        public IReadOnlyDictionary<string, object> ExecuteFunction(IReadOnlyDictionary<string, object> inputValues)
        {
            return prodRegsFunction.Execute(inputValues);
        }
    }
}

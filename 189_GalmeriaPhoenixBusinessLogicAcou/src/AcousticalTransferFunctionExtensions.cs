/*
 * Resamples a transfer function onto a given frequency grid by building it with the copy
 * constructor and replacing only its Values with the result of ToFrequencies.
 */
namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    internal static class AcousticalTransferFunctionExtensions
    {
        internal static AcousticalTransferFunction ATFToFrequencies(this AcousticalTransferFunction acousticalTransferFunction, double[] frequencies)
        {
            var result = new AcousticalTransferFunction(acousticalTransferFunction) { Values = acousticalTransferFunction.Values.ToFrequencies(frequencies) };
            return result;
        }
    }
}

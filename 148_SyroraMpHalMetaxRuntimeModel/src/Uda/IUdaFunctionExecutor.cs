/*
 * Runs a function on named inputs and returns named outputs.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    public interface IUdaFunctionExecutor
    {
        IReadOnlyDictionary<string, object> Execute(IReadOnlyDictionary<string, object> input);
    }
}

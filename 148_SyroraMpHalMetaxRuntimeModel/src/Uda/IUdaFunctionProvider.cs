/*
 * Executes a named function, mapping named input values to named output values.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    public interface IUdaFunctionProvider
    {
        IReadOnlyDictionary<string, object> ExecuteFunction(string name, IReadOnlyDictionary<string, object> input);
    }
}

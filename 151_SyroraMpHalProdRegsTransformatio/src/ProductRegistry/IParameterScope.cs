/*
 * Read access to values keyed by ParameterKey, in typed and untyped forms, with Try variants that
 * report success as a bool, plus enumeration of all keys.
 */
using System.Collections.Generic;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    internal interface IParameterScope
    {
        T GetValue<T>(ParameterKey key);
        object GetValue(ParameterKey key);
        bool TryGetValue<T>(ParameterKey key, out T value);
        bool TryGetValue(ParameterKey key, out object value);
        IEnumerable<ParameterKey> GetAllKeys();
    }
}

/*
 * Wraps another parameter scope and forwards every read, typed or untyped, to it unchanged, while
 * offering no way to add values, so whoever holds this wrapper can only read.
 */
using System;
using System.Collections.Generic;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry;

internal class GeneralParameterScope : IParameterScope
{
    private readonly IParameterScope innerScope;

    internal GeneralParameterScope(IParameterScope innerScope)
    {
        // The inner scope is required; a null one is rejected here rather than on the first
        // forwarded call.
        ArgumentNullException.ThrowIfNull(innerScope);
        this.innerScope = innerScope;
    }

    public T GetValue<T>(ParameterKey key)
    {
        return innerScope.GetValue<T>(key);
    }

    public object GetValue(ParameterKey key)
    {
        return innerScope.GetValue(key);
    }

    public bool TryGetValue<T>(ParameterKey key, out T? value)
    {
        return innerScope.TryGetValue(key, out value);
    }

    public bool TryGetValue(ParameterKey key, out object value)
    {
        return innerScope.TryGetValue(key, out value);
    }

    public IEnumerable<ParameterKey> GetAllKeys()
    {
        return innerScope.GetAllKeys();
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry;

internal class EditableParameterScope : IEditableParameterScope
{
    /// <summary>
    /// ValueElement base.
    /// The reason it Has a base is that, the innard of the scope should not be exposed.,
    /// So this class acts as cover-up to dump all theese values easy and in a safe way.
    /// </summary>
    private interface IValueElement
    {
        object GetValueAsObject();
    }

    /// <summary>
    /// The act of exposing a value. This should hid the internals.
    /// </summary>
    private class ValueElement<T> : IValueElement
    {
        private readonly T value;

        internal ValueElement(T value)
        {
            this.value = value;
        }

        internal T GetValue()
        {
            return value;
        }

        public object GetValueAsObject()
        {
            return value;
        }
    }

    /// <summary>
    /// Each key holds one value; adding it again throws from Dictionary.Add.
    /// </summary>
    private readonly Dictionary<ParameterKey, IValueElement> values = new Dictionary<ParameterKey, IValueElement>();

    public void AddValue<T>(ParameterKey key, T value)
    {
        // ParameterKey.Empty is rejected on add and on every lookup.
        if (key.Equals(ParameterKey.Empty))
        {
            throw new ArgumentException("The key must not be empty.", nameof(key));
        }

        values.Add(key, new ValueElement<T>(value));
    }

    public T GetValue<T>(ParameterKey key)
    {
        if (TryGetValue(key, out T? value))
        {
            return value!;
        }

        // A missing key throws ArgumentOutOfRangeException, not KeyNotFoundException.
        throw new ArgumentOutOfRangeException(nameof(key));
    }

    public object GetValue(ParameterKey key)
    {
        if (TryGetValue(key, out var value))
        {
            return value!;
        }

        throw new ArgumentOutOfRangeException(nameof(key));
    }

    public bool TryGetValue<T>(ParameterKey key, out T? value)
    {
        if (TryGetInternal(key, out IValueElement? valueElement))
        {
            // The cast throws InvalidCastException when the stored type differs from T, rather
            // than returning false.
            value = (T)valueElement.GetValueAsObject();
            return true;
        }
        else
        {
            value = default;
            return false;
        }
    }

    public bool TryGetValue(ParameterKey key, out object value)
    {
        if (TryGetInternal(key, out IValueElement? valueElement))
        {
            value = valueElement.GetValueAsObject();
            return true;
        }
        else
        {
            // Null is only a placeholder on a miss; callers must check the return value.
            value = null!;
            return false;
        }
    }

    /// <summary>
    /// Add another way to red the Parameterscope,to offer the best choice for the user.
    /// </summary>
    public IEnumerable<ParameterKey> GetAllKeys()
    {
        return values.Keys.AsEnumerable();
    }

    private bool TryGetInternal(ParameterKey key, out IValueElement? value)
    {
        if (key.Equals(ParameterKey.Empty))
        {
            throw new ArgumentException("The key must not be empty.", nameof(key));
        }

        return values.TryGetValue(key, out value);
    }
}

using System.Numerics;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

/// <summary>
/// A parameter.
/// </summary>
public class UdaParameter
{
    /// <summary>
    /// Value.
    /// </summary>
    private object? value;

    /// <summary>
    /// Initializes a new instance of the <see cref="UdaParameter"/> class.
    /// </summary>
    /// <param name="name">Name of the parameter.</param>
    /// <param name="parameterType">Type of the parameter.</param>
    /// <param name="direction">Direction of the parameter.</param>
    /// <param name="enumerations">Enumerations (if any) of the parameter.</param>
    /// <param name="defaultValue">The default value, if specified in model</param>
    public UdaParameter(
        string name,
        Type parameterType,
        Direction direction,
        IDictionary<string, object> enumerations,
        object? defaultValue = null)
    {
        this.Name = name ?? throw new ArgumentNullException(nameof(name));
        this.ParameterType = parameterType ?? throw new ArgumentNullException(nameof(parameterType));
        this.Direction = direction;
        // A null enumerations dictionary becomes empty, so later code can call Any() without a
        // null check.
        this.Enumerations = enumerations ?? new Dictionary<string, object>();
        this.DefaultValue = defaultValue;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UdaParameter"/> class.
    /// </summary>
    /// <remarks>
    /// For copying purposes.
    /// </remarks>
    /// <param name="prototype">Original parameter instance.</param>
    public UdaParameter(
        UdaParameter prototype)
    {
        // The enumeration dictionary is shared with the prototype, not copied; only the value is
        // deep-copied.
        this.Enumerations = prototype.Enumerations;
        this.ParameterType = prototype.ParameterType;
        this.Direction = prototype.Direction;
        this.Name = prototype.Name;
        this.DefaultValue = prototype.DefaultValue;

        this.CopyValue(prototype);
    }

    /// <summary>
    /// Gets the name of parameter.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets the type of the parameter.
    /// </summary>
    public Type ParameterType { get; }

    /// <summary>
    /// Gets parameter direction.
    /// </summary>
    public Direction Direction { get; }

    /// <summary>
    /// Gets or sets the value of the parameter.
    /// </summary>
    public object? Value
    {
        get
        {
            return value;
        }

        set
        {
            // Null is rejected, so a parameter cannot be reset to unassigned once it holds a
            // value.
            ArgumentNullException.ThrowIfNull(value);

            if (Enumerations.Any())
            {
                if (value is string s)
                {
                    // A string that names an enumeration is replaced by its instance and skips the
                    // type check.
                    if (Enumerations.TryGetValue(s, out object? instance))
                    {
                        this.value = instance;
                        return;
                    }

                    // May not always be a enumeration value, but may also be a string.
                    if (ParameterType != typeof(string))
                    {
                        throw new ArgumentOutOfRangeException(
                            nameof(value),
                            "Enumeration not defined: " + s);
                    }
                }
            }

            if (!VerifyType(value))
            {
                throw new ArgumentException(
                    $"Type mismatch. Expected: {this.ParameterType.FullName}, actual: {value.GetType().FullName} '{value}'",
                    nameof(value));
            }

            // Simple check if enumerator.
            if (Enumerations.Any() && !Enumerations.Values.Contains(value))
            {
                throw new ArgumentOutOfRangeException(
                    nameof(value),
                    "Enumeration not defined: " + value);
            }

            this.value = value;
        }
    }

    /// <summary>
    /// Gets the result of this parameter.
    /// </summary>
    /// <exception cref="InvalidOperationException">Result is empty.</exception>
    public object Result
    {
        get
        {
            if (this.value == null)
            {
                throw new InvalidOperationException(
                    $"No result available for output parameter: '{this.Name}'");
            }

            return this.value;
        }
    }

    /// <summary>
    /// Gets the enumerations this parameter contains, empty if none.
    /// </summary>
    /// <remarks>
    /// A dictionary with the name as key and the instance as value.
    /// For enumerations depending on UDA version, a instance may be added with a new name,
    /// but the type the enumeration points to is always the same.
    /// A instance will also be added for the deprecated name, for backwards compatibility.
    /// </remarks>
    public IDictionary<string, object> Enumerations { get; }

    /// <summary>
    /// Gets the parameter's default value, if specified in the model.
    /// </summary>
    public object? DefaultValue { get; }

    /// <summary>
    /// Verify that the given instance is compatible with type given on construction.
    /// </summary>
    /// <param name="instance">Instance to verify.</param>
    /// <returns>true if the instance type matches the parameter type, else false.</returns>
    private bool VerifyType(object instance)
    {
        // dictionary type
        if (ParameterType == typeof(IDictionary<string, object>) && instance is IDictionary<string, object>)
        {
            return true;
        }

        // Array of dictionary type
        if (ParameterType == typeof(IDictionary<string, object>[]) && instance is IDictionary<string, object>[])
        {
            return true;
        }

        // Matrix of dictionary type
        if (ParameterType == typeof(IDictionary<string, object>[][]) && instance is IDictionary<string, object>[][])
        {
            return true;
        }

        return ParameterType == instance.GetType();
    }

    /// <summary>
    /// Copy the value from a prototype.
    /// </summary>
    /// <param name="prototype">Prototype parameter to copy from.</param>
    private void CopyValue(UdaParameter prototype)
    {
        if (prototype.value == null)
        {
            return;
        }

        // The declared type, not the runtime type, picks the copy routine, because enumeration
        // values may be subclasses.
        this.value = CopyValue(prototype.value, prototype.ParameterType);
    }

    /// <summary>
    /// Copy a given value..
    /// </summary>
    /// <param name="value">Value to copy.</param>
    /// <param name="valueType">Type of the value to copy.
    /// This must be given so the compiler can determine which overload of CopyVector or CopyMatrix to execute.
    /// It cannot use run-time type due to enumerations, as they may be subclasses to e.g. int.</param>
    /// <returns>Copied value.</returns>
    /// <exception cref="InvalidOperationException">Value type is not supported.</exception>
    private static object CopyValue(object value, Type valueType)
    {
        // Value-type and immutable values are returned as they are; only arrays and dictionaries
        // are rebuilt.
        if (valueType == typeof(byte))
        {
            return value;
        }

        if (valueType == typeof(int))
        {
            return value;
        }

        if (valueType == typeof(uint))
        {
            return value;
        }

        if (valueType == typeof(double))
        {
            return value;
        }

        if (valueType == typeof(bool))
        {
            return value;
        }

        if (valueType == typeof(string))
        {
            return value;
        }

        if (valueType == typeof(Complex))
        {
            return value;
        }

        if (valueType == typeof(int[]))
        {
            return CopyVector<int>(value);
        }

        if (valueType == typeof(double[]))
        {
            return CopyVector<double>(value);
        }

        if (valueType == typeof(byte[]))
        {
            return CopyVector<byte>(value);
        }

        if (valueType == typeof(Complex[]))
        {
            return CopyVector<Complex>(value);
        }

        if (valueType == typeof(int[][]))
        {
            return CopyMatrix<int>(value);
        }

        if (valueType == typeof(byte[][]))
        {
            return CopyMatrix<byte>(value);
        }

        if (valueType == typeof(double[][]))
        {
            return CopyMatrix<double>(value);
        }

        if (valueType == typeof(Complex[][]))
        {
            return CopyMatrix<Complex>(value);
        }

        if (valueType == typeof(Version))
        {
            return value;
        }

        if (valueType == typeof(DateTime))
        {
            return value;
        }

        if (valueType == typeof(IDictionary<string, object>) || valueType == typeof(Dictionary<string, object>))
        {
            return CopyDictionary((IDictionary<string, object>)value);
        }

        if (valueType == typeof(IDictionary<string, object>[]))
        {
            return CopyDictionaryVector((IDictionary<string, object>[])value);
        }

        if (valueType == typeof(IDictionary<string, object>[][]))
        {
            return CopyDictionaryMatrix((IDictionary<string, object>[][])value);
        }

        // Any type not listed cannot be copied, so such parameters make the copy constructor
        // throw.
        throw new InvalidOperationException("Invalid type. Copying is not handled for: " + valueType);
    }

    private static IDictionary<string, object> CopyDictionary(IDictionary<string, object> dictionary)
    {
        // Nested values use their runtime type; a null value throws NullReferenceException, and a
        // nested type not listed throws InvalidOperationException.
        return dictionary.ToDictionary(kv => kv.Key, kv => CopyValue(kv.Value, kv.Value.GetType()));
    }

    private static IDictionary<string, object>[] CopyDictionaryVector(IDictionary<string, object>[] dictionaryVector)
    {
        var copy = new IDictionary<string, object>[dictionaryVector.Length];
        for (int i = 0; i < dictionaryVector.Length; i++)
        {
            copy[i] = CopyDictionary(dictionaryVector[i]);
        }

        return copy;
    }

    private static IDictionary<string, object>[][] CopyDictionaryMatrix(IDictionary<string, object>[][] dictionaryMatrix)
    {
        var copy = new IDictionary<string, object>[dictionaryMatrix.Length][];
        for (int i = 0; i < dictionaryMatrix.Length; i++)
        {
            copy[i] = CopyDictionaryVector(dictionaryMatrix[i]);
        }

        return copy;
    }

    private static T[] CopyVector<T>(object vector)
    {
        // Makes a shallow copy of the array; the elements here are value types or Complex, so they
        // are copied as well.
        return new List<T>((T[])vector).ToArray();
    }

    private static T[][] CopyMatrix<T>(object matrix)
    {
        T[][] real = (T[][])matrix;
        T[][] outMatrix = new T[real.Length][];
        for (int i = 0; i < real.Length; ++i)
        {
            outMatrix[i] = CopyVector<T>(real[i]);
        }

        return outMatrix;
    }

    /// <inheritdoc/>
    public override string ToString()
    {
        // Formats the parameter type name, not Name, despite the label.
        return string.Format(
            System.Globalization.CultureInfo.InvariantCulture,
            "Name: '{0}'",
            this.ParameterType.Name);
    }
}

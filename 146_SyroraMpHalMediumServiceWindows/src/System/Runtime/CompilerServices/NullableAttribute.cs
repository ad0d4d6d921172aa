namespace System.Runtime.CompilerServices;

#pragma warning disable CA1019 // Define accessors for attribute arguments

/// <summary>
/// This type is used by compiler generated code to reference nullable types.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
#if MICROSOFT_CODEANALYSIS_EMBEDDEDATTRIBUTE_PUBLIC || MICROSOFT_CODEANALYSIS_NULLABLEATTRIBUTE_PUBLIC
    public
#else
internal
#endif
    sealed class NullableAttribute : Attribute
{
    public readonly byte[] NullableFlags;

    /// <summary>
    /// Initializes an instance of <see cref="NullableAttribute"/> with a single nullable annotation.
    /// </summary>
    public NullableAttribute(byte b)
    {
        NullableFlags = new[] { b };
    }

    /// <summary>
    /// Initializes an instance of <see cref="NullableAttribute"/> with one nullable annotation per type node.
    /// </summary>
    public NullableAttribute(byte[] b)
    {
        NullableFlags = b;
    }
}

/// <summary>
/// Indicates the default nullable annotation for the attributed scope.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
#if MICROSOFT_CODEANALYSIS_EMBEDDEDATTRIBUTE_PUBLIC || MICROSOFT_CODEANALYSIS_NULLABLEATTRIBUTE_PUBLIC
    public
#else
internal
#endif
    sealed class NullableContextAttribute: Attribute
{
    public readonly byte Flag;

    public NullableContextAttribute(byte b)
    {
        Flag = b;
    }
}

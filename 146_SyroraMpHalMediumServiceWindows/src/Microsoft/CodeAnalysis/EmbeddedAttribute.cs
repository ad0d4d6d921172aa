#nullable enable

namespace Microsoft.CodeAnalysis;

/// <summary>
/// Indicates that the attributed type is to be embedded into consuming assemblies.
/// </summary>
#if MICROSOFT_CODEANALYSIS_EMBEDDEDATTRIBUTE_PUBLIC
    public
#else
internal
#endif
    sealed class EmbeddedAttribute : Attribute;

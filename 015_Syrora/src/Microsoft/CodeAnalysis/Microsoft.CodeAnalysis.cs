/*
 * Declares an empty, internal, sealed attribute class in the Microsoft.CodeAnalysis namespace.
 */
using System;

#pragma warning disable 1591

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}

/*
 * Declares an empty, sealed attribute type that has no members of its own.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}

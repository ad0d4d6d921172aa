/*
 * Declares internal attributes that carry nullability bytes: one stores an array of flags, the
 * other a single flag.
 */
using System;

#pragma warning disable 1591

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false,
        Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// Wraps the single byte in a one-element array, so both constructors fill NullableFlags
        /// with the same shape.
        /// </summary>
        public NullableAttribute(byte e)
        {
            NullableFlags = new byte[] { e };
        }

        public NullableAttribute(byte[] e)
        {
            // Stores the caller's array reference without copying it; a null argument is kept as
            // null.
            NullableFlags = e;
        }
    }

    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method, AllowMultiple = false,
        Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public NullableContextAttribute(byte e)
        {
            Flag = e;
        }
    }
}

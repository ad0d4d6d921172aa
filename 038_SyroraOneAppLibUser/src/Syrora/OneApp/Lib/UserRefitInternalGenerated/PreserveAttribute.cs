/*
 * Declares a marker attribute that can go on classes, structs, enums, constructors, methods,
 * properties, fields, events, interfaces and delegates; it has no behavior of its own, and the
 * Refit client classes in this library carry it.
 */
namespace Syrora.OneApp.Lib.UserRefitInternalGenerated
{
    using System;

    /// <summary>
    /// A attribute that tells the linker not to trim this code.
    /// </summary>
    /// <remarks>https://learn.microsoft.com/en-us/dotnet/api/system.runtime.compilerservices.dependencyattribute </remarks>
    [AttributeUsage (AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    sealed class PreserveAttribute : Attribute
    {
        /// <summary>
        /// Both flags default to false and can be set only through named arguments where the
        /// attribute is applied.
        /// </summary>
        public bool AllMembers;
        public bool Conditional;
    }
}

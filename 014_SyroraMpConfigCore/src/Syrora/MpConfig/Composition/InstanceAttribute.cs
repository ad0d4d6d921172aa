using System;

namespace Syrora.MpConfig.Composition;

/// <summary>
/// Describes how a constructor parameter is supplied; an optional instance may be null.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
public class InstanceAttribute : Attribute
{
    public bool IsOptional { get; set; }
}

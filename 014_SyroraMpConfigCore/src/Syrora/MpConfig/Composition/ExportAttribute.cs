using System;

namespace Syrora.MpConfig.Composition;

/// <summary>
/// Marks a class as exported under the given service types. The MpConfig container configurations
/// register the exported classes by hand; the attribute records the type and lifetime.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class ExportAttribute : Attribute
{
    public ExportAttribute(params Type[] serviceTypes)
    {
        ServiceTypes = serviceTypes;
    }

    public Type[] ServiceTypes { get; }

    /// <summary>
    /// True when one instance is shared; otherwise every resolve creates a new one.
    /// </summary>
    public bool IsSingleton { get; set; }
}

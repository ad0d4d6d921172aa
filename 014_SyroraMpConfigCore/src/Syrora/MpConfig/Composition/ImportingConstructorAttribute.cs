using System;

namespace Syrora.MpConfig.Composition;

/// <summary>
/// Marks the constructor the container uses to create an exported class.
/// </summary>
[AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
public class ImportingConstructorAttribute : Attribute
{
}

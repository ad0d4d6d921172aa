using System;

namespace Syrora.MpConfig.Composition;

/// <summary>
/// This interface is used in docracy mode to extract a name attribute from a class.
/// </summary>
/// <typeparam name="T">The type that it will create a lazy instance of.</typeparam>
public interface INamedClass<T>
{
    /// <summary>
    /// The name of the element.
    /// </summary>
    string Name { get; }
    
    /// <summary>
    /// A Lazy instance of the class.
    /// </summary>
    Lazy<T> Instance { get; }
}

namespace Galmeria.Phoenix.Composition;

/// <summary>
/// Mark the implementation to be used when resolving the factory delegate.
/// </summary>
/// <remarks>
/// The delegate must have param return the <see cref="Type"/> given by the <see cref="ExportAttribute"/>.
/// </remarks>
[AttributeUsage(System.AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
public class ImportingFactoryAttribute : Attribute
{ }

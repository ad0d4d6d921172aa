namespace Galmeria.Phoenix.Composition;

/// <summary>
/// Mark the class constructor to be used when resolving the instance.
/// </summary>
/// <remarks>
/// The constructor must only include params of the <see cref="Type"/> <see cref="IEnumerable{T}"/>
/// or single instances marked with the <see cref="InstanceAttribute"/>.
/// </remarks>
[AttributeUsage(System.AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
public class ImportingConstructorAttribute : Attribute
{ }

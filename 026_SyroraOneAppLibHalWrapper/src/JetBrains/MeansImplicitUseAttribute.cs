// Stand-in for JetBrains.Annotations' MeansImplicitUse: the served package's attribute is not allowed on interfaces, where the command interfaces carry it.
namespace JetBrains.Annotations;

/// <summary>
/// Marks a type whose implementations are used implicitly (created by the container), for code analysis only.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter | AttributeTargets.Parameter)]
internal sealed class MeansImplicitUseAttribute : Attribute
{
}

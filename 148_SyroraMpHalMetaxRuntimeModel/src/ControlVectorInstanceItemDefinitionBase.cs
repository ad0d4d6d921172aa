/*
 * Common base node for control vector instance items. Its virtual members keep default values
 * unless a subclass overrides them.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

using DefinitionParsers;

internal class ControlVectorInstanceItemDefinitionBase : Node
{
    public virtual string ControlPath { get; }
    public virtual IVariableDefinition VariableDefinition { get; }
    public virtual RegionSelection Selection { get; set; }
}

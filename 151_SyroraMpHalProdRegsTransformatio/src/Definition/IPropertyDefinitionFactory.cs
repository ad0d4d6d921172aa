/*
 * Creates a property definition from a unit node paired with a property node.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal interface IPropertyDefinitionFactory
    {
        IPropertyDefinition Create(UnitDefinitionNode unitNode, PropertyDefinitionNode propertyNode);
    }
}

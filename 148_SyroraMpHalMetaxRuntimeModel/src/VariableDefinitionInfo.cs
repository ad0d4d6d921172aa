/*
 * Holds the primitive type, storage and access read by VariableDefinition.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal class VariableDefinitionInfo : Node
    {
        public Primitive Primitive { get; set; }
        public Storage Storage { get; set; }
        public Access Access { get; set; }
    }
}

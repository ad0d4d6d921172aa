/*
 * Plain data pairing a slot name with the name of the slot it inherits from.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal class ProgramSlotInheritNode
    {
        public string Name { get; }
        public string InheritSlot { get; }

        public ProgramSlotInheritNode(string name, string inheritSlot)
        {
            Name = name;
            InheritSlot = inheritSlot;
        }
    }
}

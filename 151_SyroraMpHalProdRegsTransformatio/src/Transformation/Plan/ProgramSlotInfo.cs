/*
 * Identifies a program slot and the slot it inherits from; transformers use it as the key of their
 * slot-to-records lookup.
 */
using System.Globalization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal struct ProgramSlotInfo
    {
        public string ProdRegsProgramSlot { get; }

        public string InheritSlot { get; }

        public ProgramSlotInfo(string prodRegsProgramSlot, string inheritSlot)
        {
            this.ProdRegsProgramSlot = prodRegsProgramSlot;
            this.InheritSlot = inheritSlot;
        }

        public override int GetHashCode()
        {
            // Null parts count as 0 before the XOR, so equal strings in both fields also give a
            // hash of 0.
            int prodRegsProgramSlotHash = (this.ProdRegsProgramSlot?.GetHashCode() ?? 0);
            int inheritSlotHash = (this.InheritSlot?.GetHashCode() ?? 0);
            return prodRegsProgramSlotHash ^ inheritSlotHash;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "ProgramSlot='{0}', InheritSlot='{1}'", this.ProdRegsProgramSlot, this.InheritSlot);
        }
    }
}

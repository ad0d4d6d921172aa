/*
 * Product register whose value is a double array. It is compared element by element through
 * DoubleComparer after the base type check, and copied by cloning the array.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    [KnownType(typeof(double[]))]
    [DataDictionary(Service = "Godzilla", Type = "Data", DataSensitivity = Sensitivity.None)]
    [DebuggerDisplay("{Name}")]
    public class VectorDoubleProdRegs : ProdRegsValue
    {
        [DataMember(Order = 10, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public double[] Value { get; set; }

        public override bool ValueEquals(ProdRegsValue other)
        {
            if (!base.ValueEquals(other))
                return false;

            var otherValue = ((VectorDoubleProdRegs) other).Value;

            // Two null arrays are equal and one null array is unequal; when both are present,
            // SequenceEqual also fails on differing lengths.
            if (otherValue == null) return Value == null;
            if (Value == null) return false;

            var comparer = new DoubleComparer(3);
            return Value.SequenceEqual(otherValue, comparer);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = base.GetHashCode();
                // When Value is null the expression is null and the hash becomes 0.
                hash = ((hash*23) ^ Value?.GetHashCode()) ?? 0;
                return hash;
            }
        }

        public VectorDoubleProdRegs()
        {
        }

        public VectorDoubleProdRegs(VectorDoubleProdRegs source)
            : base(source)
        {
            // Cloning a double[] copies every element, since doubles are value types, so the copy
            // shares no array with the source. A null source or a null Value leaves Value null.
            if (source?.Value != null)
                Value = (double[]) source.Value.Clone();
        }

        public VectorDoubleProdRegs Copy()
        {
            return new VectorDoubleProdRegs(this);
        }

        public override ProdRegsValue DeepCopy()
        {
            return Copy();
        }
    }
}

/*
 * Holds a named product register whose value is a jagged array of doubles. ValueEquals relies on
 * the base check that both objects share a runtime type. It then compares the row count and each
 * row element by element through DoubleComparer. The copy constructor clones every row, so Copy
 * and DeepCopy return a value whose rows share no arrays with the source.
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
    [KnownType(typeof(double[][]))]
    [DebuggerDisplay("{Name}")]
    [DataDictionary(Service = "Godzilla", Type = "Data", DataSensitivity = Sensitivity.None)]
    public class MatrixDoubleProdRegs : ProdRegsValue
    {
        [DataMember(Order = 10, IsRequired = true)]
        [DataDictionary(
            Comment = "Issues were raised regarding this, to determine exact type of content " +
                      "and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data",
            ValidFrom = "20.2")]
        public double[][] Value { get; set; }

        public override bool ValueEquals(ProdRegsValue other)
        {
            if (!base.ValueEquals(other)) return false;

            // The cast cannot fail, because the base check passes only for the same instance or
            // the same runtime type.
            var otherValue = ((MatrixDoubleProdRegs) other).Value;

            if (otherValue == null) return Value == null;
            if (Value == null) return false;
            // SequenceEqual below also fails when two paired rows differ in length.
            if (Value.GetLength(0) != otherValue.GetLength(0)) return false;

            var comparer = new DoubleComparer(3);
            return Enumerable.Range(0, Value.GetLength(0)).All(dim =>
                Value[dim].SequenceEqual(otherValue[dim], comparer));
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = base.GetHashCode();
                // When Value is null the whole expression is null, so the hash becomes 0 and the
                // base hash is discarded.
                hash = ((hash * 23) ^ Value?.GetHashCode()) ?? 0;
                return hash;
            }
        }

        public MatrixDoubleProdRegs()
        {
        }

        public MatrixDoubleProdRegs(MatrixDoubleProdRegs source)
            : base(source)
        {
            if (source.Value != null)
                Value = source.Value.Select(arr => (double[]) arr.Clone()).ToArray();
        }

        public MatrixDoubleProdRegs Copy()
        {
            return new MatrixDoubleProdRegs(this);
        }

        public override ProdRegsValue DeepCopy()
        {
            return Copy();
        }
    }
}

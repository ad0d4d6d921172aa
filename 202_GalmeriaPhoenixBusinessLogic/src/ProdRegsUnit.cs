/*
 * ProdRegsUnit holds one named group of values split across four typed arrays: double, string,
 * vector and matrix. It is serialized as a data contract in member order 10 to 50, and null arrays
 * are left out of the output. Equals compares Name and then each array through
 * SystemProdRegs.ArraysEqual, while GetHashCode uses object identity. Copy rebuilds every array
 * element by element, and ProdRegs walks all four arrays as one sequence of ProdRegsValue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    #region ProdRegsUnit
    [DebuggerDisplay("{Name}")]
    [DataContract]
    [Phoenix.SessionDataContract]
    [DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.CorporateConfidential)]
    public class ProdRegsUnit : IEquatable<ProdRegsUnit>
    {
        [DataMember(Order = 10, EmitDefaultValue=false)]
        [DataDictionary(ValidFrom = "20.2")]
        public DoubleProdRegs[] DoubleValue { get; set; }

        /// <summary>
        /// Usually the RAM, Fresh Water or RFSU typically.
        /// </summary>
        [DataMember(Order = 20, EmitDefaultValue=false)]
        [DataDictionary(ValidFrom = "20.2")]
        public MatrixDoubleProdRegs[] MatrixDouble { get; set; }

        /// <summary>
        /// Name is the only member marked IsRequired, so the data contract serializer rejects input
        /// that lacks it, and it is written out even when null.
        /// </summary>
        [DataMember(Order = 30, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Name of Data contents")]
        public string Name { get; set; }

        [DataMember(Order = 40, EmitDefaultValue=false)]
        [DataDictionary(ValidFrom = "20.2")]
        public StringProdRegs[] StringValue { get; set; }

        [DataMember(Order = 50, EmitDefaultValue=false)]
        [DataDictionary(ValidFrom = "20.2")]
        public VectorDoubleProdRegs[] VectorDouble { get; set; }

        public override bool Equals(object other)
        {
            // The as cast turns any object that is not a ProdRegsUnit, including null, into null,
            // which the typed overload answers with false.
            return this.Equals(other as ProdRegsUnit);
        }

        public bool Equals(ProdRegsUnit other)
        {
            if (ReferenceEquals(this, other))
                return true;
            if (other is null)
                return false;

            // Name is compared first with the string != operator, an ordinal comparison, so units
            // with different names return false before any array is examined.
            if (this.Name != other.Name)
                return false;
            // The arrays are checked in the order Double, String, Vector, Matrix, and the first
            // mismatch ends the comparison.
            if (!SystemProdRegs.ArraysEqual(this.DoubleValue, other.DoubleValue))
                return false;
            if (!SystemProdRegs.ArraysEqual(this.StringValue, other.StringValue))
                return false;
            if (!SystemProdRegs.ArraysEqual(this.VectorDouble, other.VectorDouble))
                return false;
            if (!SystemProdRegs.ArraysEqual(this.MatrixDouble, other.MatrixDouble))
                return false;
            return true;
        }

        /// <summary>
        /// The result depends only on the instance, so it does not change when the arrays or Name
        /// are modified later.
        /// </summary>
        public override int GetHashCode()
        {
            // There is no class hashing in ProdRegsUnit.
            // There should not be a need to compare units. Only data objects.
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// Finds deep copy. Can only be used if StringValue, DoubleValue, VectorDouble and 
        ///  MatrixDouble are one dimensional arrays.
        /// </summary>
        /// <returns>Deepcopy</returns>
        public ProdRegsUnit Copy()
        {
            // Name is assigned by reference, which is enough because strings are immutable. Null
            // source arrays leave the copy's arrays null.
            ProdRegsUnit copy = new ProdRegsUnit();
            copy.Name = this.Name;
            if (this.StringValue != null)
            {
                if (this.StringValue.Rank == 1)
                {
                    // The new array has the same length and starts with all slots null, so null
                    // source elements stay null. For example, [a, null, b] becomes [a.Copy(),
                    // null, b.Copy()].
                    copy.StringValue = new StringProdRegs[this.StringValue.Length];
                    for (int ii = 0; ii < this.StringValue.Length; ii++)
                        if (this.StringValue[ii] != null)
                            copy.StringValue.SetValue(this.StringValue[ii].Copy(), ii);
                }
                else throw new NotImplementedException("DeepCopy implementation does not support more than one array dimension here!");
            }
            if (this.DoubleValue != null)
            {
                if (this.DoubleValue.Rank == 1)
                {
                    // Same pattern as StringValue: each non-null element is replaced by its own
                    // Copy result, so the copy shares no element objects with this unit.
                    copy.DoubleValue = new DoubleProdRegs[this.DoubleValue.Length];
                    for (int ii = 0; ii < this.DoubleValue.Length; ii++)
                        if (this.DoubleValue[ii] != null)
                            copy.DoubleValue.SetValue(this.DoubleValue[ii].Copy(), ii);
                }
                else throw new NotImplementedException("DeepCopy implementation does not support more than one array dimension here!");
            }
            if (this.VectorDouble != null)
            {
                if (this.VectorDouble.Rank == 1)
                {
                    copy.VectorDouble = new VectorDoubleProdRegs[this.VectorDouble.Length];
                    for (int ii = 0; ii < this.VectorDouble.Length; ii++)
                        if (this.VectorDouble[ii] != null)
                            copy.VectorDouble.SetValue(this.VectorDouble[ii].Copy(), ii);
                }
                else throw new NotImplementedException("DeepCopy implementation does not support more than one array dimension here!");
            }
            if (this.MatrixDouble != null)
            {
                if (this.MatrixDouble.Rank == 1)
                {
                    copy.MatrixDouble = new MatrixDoubleProdRegs[this.MatrixDouble.Length];
                    for (int ii = 0; ii < this.MatrixDouble.Length; ii++)
                        if (this.MatrixDouble[ii] != null)
                            copy.MatrixDouble.SetValue(this.MatrixDouble[ii].Copy(), ii);
                }
                else throw new NotImplementedException("DeepCopy implementation does not support more than one array dimension here!");
            }
            return copy;
        }

        /// <summary>
        /// Values are produced lazily, and the arrays are read only as enumeration proceeds, so
        /// changes made before a later call are seen. Null arrays are skipped, but null elements
        /// inside an array are yielded as null.
        /// </summary>
        public IEnumerable<ProdRegsValue> ProdRegs()
        {
            // The yield order is Double, String, Vector, Matrix, which differs from the
            // serialization order, where MatrixDouble comes second.
            if (this.DoubleValue != null)
                foreach (DoubleProdRegs d in this.DoubleValue)
                    yield return d;
            if (this.StringValue != null)
                foreach (StringProdRegs s in this.StringValue)
                    yield return s;
            if (this.VectorDouble != null)
                foreach (VectorDoubleProdRegs v in this.VectorDouble)
                    yield return v;
            if (this.MatrixDouble != null)
                foreach (MatrixDoubleProdRegs m in this.MatrixDouble)
                    yield return m;
        }
    }
    #endregion
}

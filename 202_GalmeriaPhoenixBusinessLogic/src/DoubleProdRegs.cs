/*
 * Holds a production regulation whose value is a double. It compares values through a
 * DoubleComparer, mixes the base hash into its own hash, and routes Copy and DeepCopy through the
 * copy constructor.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    [DebuggerDisplay("{Name}:  {Value}")]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Confidential, Service = "Godzilla")]
    public class DoubleProdRegs : ProdRegsValue
    {
        [DataMember(Order = 10, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public double Value { get; set; }

        public override bool ValueEquals(ProdRegsValue other)
        {
            // Doubles are compared through a DoubleComparer built with 3, not with exact ==.
            var comparer = new DoubleComparer(3);
            // Because of &&, the cast to DoubleProdRegs runs only after base.ValueEquals has
            // returned true.
            return base.ValueEquals(other) && comparer.Equals(Value, ((DoubleProdRegs)other).Value);
        }

        public override int GetHashCode()
        {
            // Scales the base hash by 23 before XOR-ing in Value's hash, so the base part and the
            // value part do not simply combine as equals.
            return (23 * base.GetHashCode())
                            ^ Value.GetHashCode();
        }

        public DoubleProdRegs() : base()
        { }

        public DoubleProdRegs(DoubleProdRegs source) : base(source)
        {
            // With a null source the base copy constructor still runs, and Value keeps its default
            // of 0.
            if (source != null)
            {
                Value = source.Value;
            }
        }

        /// <summary>Creates a copy of this instance, and returns it.</summary>
        /// <returns>Clone of this instance.</returns>
        public DoubleProdRegs Copy()
        {
            return new DoubleProdRegs(this);
        }

        /// <summary>
        /// Create a deep copy of this instance, and return it.
        /// </summary>
        /// <returns>Deep copy of this instance.</returns>
        public override ProdRegsValue DeepCopy()
        {
            // DeepCopy goes through the copy constructor. The result is as deep as the base
            // constructor's copy plus the Value field.
            return Copy();
        }
    }
}

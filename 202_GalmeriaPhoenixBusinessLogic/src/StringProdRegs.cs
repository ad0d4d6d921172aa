/*
 * Product register whose value is a string. It is compared with ordinal string equality after the
 * base type check, and copied by taking the same string reference, which strings allow because
 * they are immutable.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Service = "Godzilla", Type = "Data", DataSensitivity = Sensitivity.None)]
    [DebuggerDisplay("{Name}:  {Value}")]
    public class StringProdRegs : ProdRegsValue
    {
        [DataMember(Order = 10, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public string Value { get; set; }

        public override bool ValueEquals(ProdRegsValue other)
        {
            return base.ValueEquals(other) && ((StringProdRegs) other).Value == Value;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = base.GetHashCode();
                // A null Value makes the expression null, so the hash falls back to 0.
                hash = ((hash*23) ^ Value?.GetHashCode()) ?? 0;
                return hash;
            }
        }

        public StringProdRegs()
        {
        }

        public StringProdRegs(StringProdRegs source)
            : base(source)
        {
            // A null source gives a copy with a null Value instead of throwing.
            Value = source?.Value;
        }

        public StringProdRegs Copy()
        {
            return new StringProdRegs(this);
        }

        public override ProdRegsValue DeepCopy()
        {
            return Copy();
        }
    }
}

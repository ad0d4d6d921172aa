/*
 * Pairs a scope with a record name; both result types copy Record into each selection's
 * ScopeRecord.
 */
using System.Globalization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal struct EffectRecord
    {
        public string Scope { get; }
        public string Record { get; }

        public EffectRecord(string scope, string record)
        {
            this.Scope = scope;
            this.Record = record;
        }

        public override int GetHashCode()
        {
            // If either part is null the hash is 0; otherwise the two hashes are XORed, so swapped
            // values give the same hash.
            if(this.Scope is not null && this.Record is not null)
            {
                return this.Scope.GetHashCode() ^ this.Record.GetHashCode();
            }

            return 0;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Scope='{0}', Record='{1}'", this.Scope, this.Record);
        }
    }
}

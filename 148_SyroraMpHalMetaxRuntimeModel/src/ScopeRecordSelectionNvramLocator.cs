/*
 * Identifies a scope record selection in NVRAM by a record key and a scope key. Ordering checks
 * record key first, then scope key; other types yield 1.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    public class ScopeRecordSelectionNvramLocator : Locator
    {
        public ScopeRecordSelectionNvramLocator()
        {
            Kind = LocatorType.ScopeRecordSelectionNvram;
        }

        protected override int Compare(object other)
        {
            if (other is not ScopeRecordSelectionNvramLocator scopeRecordSelectionLocator)
            {
                return 1;
            }
            // Record 4 with scope 9 precedes record 5 with scope 0, and equal records fall back to
            // scope keys.
            var result = RecordKey.CompareTo(scopeRecordSelectionLocator.RecordKey);
            if (result != 0)
            {
                return result;
            }
            return ScopeKey.CompareTo(scopeRecordSelectionLocator.ScopeKey);
        }

        /// <summary>
        /// RecordKey is printed under the label targetRecordKey.
        /// </summary>
        public override string ToString() => $"{Kind}, targetRecordKey: {RecordKey}, scopeKey: {ScopeKey}";

        public int ScopeKey { get; set; }
        public int RecordKey { get; set; }
    }
}

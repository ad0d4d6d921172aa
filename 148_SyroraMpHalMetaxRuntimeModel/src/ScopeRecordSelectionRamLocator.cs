/*
 * Identifies a scope record selection in RAM by a scope key only. Unlike the NVRAM form, there is
 * no record key, so locators of this class order by scope key alone, and any other type compares
 * as 1.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    public class ScopeRecordSelectionRamLocator : Locator
    {
        public ScopeRecordSelectionRamLocator()
        {
            Kind = LocatorType.ScopeRecordSelectionRam;
        }

        protected override int Compare(object other)
        {
            if (other is not ScopeRecordSelectionRamLocator scopeRecordSelectionLocator)
            {
                return 1;
            }
            return ScopeKey.CompareTo(scopeRecordSelectionLocator.ScopeKey);
        }

        public override string ToString() => $"{Kind}, scopeKey: {ScopeKey}";

        public int ScopeKey { get; set; }
    }
}

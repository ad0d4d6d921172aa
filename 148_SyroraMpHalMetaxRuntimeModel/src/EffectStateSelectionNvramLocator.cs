/*
 * Identifies an effect state selection in NVRAM by a record key and an effect key. Locators of
 * this class order by record key first, then effect key, and any other type compares as 1.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    public class EffectStateSelectionNvramLocator : Locator
    {
        public EffectStateSelectionNvramLocator()
        {
            Kind = LocatorType.EffectStateSelectionNvram;
        }

        protected override int Compare(object other)
        {
            if (other is not EffectStateSelectionNvramLocator effectStateSelectionNvramLocator)
            {
                return 1;
            }
            // Record key dominates: (record 1, effect 7) precedes (record 2, effect 0); with equal
            // records, effect 3 precedes effect 5.
            var result = RecordKey.CompareTo(effectStateSelectionNvramLocator.RecordKey);
            if (result != 0)
            {
                return result;
            }
            return EffectKey.CompareTo(effectStateSelectionNvramLocator.EffectKey);
        }

        public override string ToString() => $"{Kind}, recordKey: {RecordKey}, effectKey: {EffectKey}";

        public int EffectKey { get; set; }

        public int RecordKey { get; set; }
    }
}

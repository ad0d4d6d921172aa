/*
 * Identifies effect content in NVRAM by an effect key and a state key. Locators of this class
 * order by effect key first and fall back to state key, while any other type compares as 1.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    public class EffectContentNvramLocator : Locator
    {
        public EffectContentNvramLocator()
        {
            Kind = LocatorType.EffectContentNvram;
        }
      
        protected override int Compare(object other)
        {
            if (other is not EffectContentNvramLocator effectContentNvramLocator)
            {
                return 1;
            }
            // Effect key dominates: (effect 2, state 9) precedes (effect 3, state 0), and the
            // state key decides only when effect keys are equal, as 2/1 before 2/4.
            var result = EffectKey.CompareTo(effectContentNvramLocator.EffectKey);
            if (result != 0)
            {
                return result;
            }

            return StateKey.CompareTo(effectContentNvramLocator.StateKey);
        }

        public override string ToString() => $"{Kind}, stateKey: {StateKey}, effectKey: {EffectKey}";

        public int EffectKey { get; set; }
        public int StateKey { get; set; }
    }
}

/*
 * Identifies effect content in RAM by an effect key only. The constructor fixes the kind, and
 * ordering against another locator of this class compares effect keys; other types yield 1.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    public class EffectContentRamLocator : Locator
    {
        public EffectContentRamLocator()
        {
            Kind = LocatorType.EffectContentRam;
        }

        protected override int Compare(object other)
        {
            if (other is not EffectContentRamLocator effectContentRamLocator)
            {
                return 1;
            }
            return EffectKey.CompareTo(effectContentRamLocator.EffectKey);
        }

        public override string ToString() => $"{Kind}, effectKey: {EffectKey}";

        public int EffectKey { get; set; }
    }
}

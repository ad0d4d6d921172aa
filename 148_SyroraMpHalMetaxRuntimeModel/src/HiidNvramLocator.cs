/*
 * Identifies an NVRAM entry by an integer hiid key under the Hiid kind. Locators of this class
 * order by that key alone; other types yield 1.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    public class HiidNvramLocator : Locator
    {
        public HiidNvramLocator()
        {
            Kind = LocatorType.Hiid;
        }
      
        protected override int Compare(object other)
        {
            if (other is not HiidNvramLocator hiidNvramLocator)
            {
                return 1;
            }
            return HiidKey.CompareTo(hiidNvramLocator.HiidKey);
        }

        public override string ToString() => $"{Kind}, hiidKey: {HiidKey}";

        public int HiidKey { get; set; }
    }
}

/*
 * Identifies core dump meta content by an integer key. The constructor fixes the kind, and
 * ordering against another locator of this class compares only that key; other types yield 1.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    public class CoreDumpMetaLocator : Locator
    {
        public CoreDumpMetaLocator()
        {
            Kind = LocatorType.CoreDumpMeta;
        }

        protected override int Compare(object other)
        {
            if (other is not CoreDumpMetaLocator coreDumpMetaLocator)
            {
                return 1;
            }
            return CoreDumpMetaKey.CompareTo(coreDumpMetaLocator.CoreDumpMetaKey);
        }

        public override string ToString() => $"{Kind}, CoreDumpMetaKey: {CoreDumpMetaKey}";

        public int CoreDumpMetaKey { get; set; }
    }
}

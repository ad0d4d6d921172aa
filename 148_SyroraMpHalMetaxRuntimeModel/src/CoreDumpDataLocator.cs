/*
 * Identifies core dump data by an integer key. The constructor fixes the kind, and ordering
 * against another locator of this class compares only that key; other types yield 1.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    public class CoreDumpDataLocator : Locator
    {
        public CoreDumpDataLocator()
        {
            Kind = LocatorType.CoreDumpData;
        }

        protected override int Compare(object other)
        {
            if (other is not CoreDumpDataLocator coreDumpDataLocator)
            {
                return 1;
            }
            return CoreDumpDataKey.CompareTo(coreDumpDataLocator.CoreDumpDataKey);
        }

        public override string ToString() => $"{Kind}, CoreDumpDataKey: {CoreDumpDataKey}";

        public int CoreDumpDataKey { get; set; }
    }
}

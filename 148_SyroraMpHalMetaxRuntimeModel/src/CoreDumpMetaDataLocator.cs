/*
 * Identifies core dump metadata content by one integer key. The kind is set in the constructor, so
 * callers only assign the key, and comparisons order locators by that key alone.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Locator for core dump metadata content, keyed by CoreDumpMetaDataKey.
    /// </summary>
    public class CoreDumpMetaDataLocator : Locator
    {
        public CoreDumpMetaDataLocator()
        {
            Kind = LocatorType.CoreDumpMetaData;
        }

        /// <summary>
        /// Another type or null gives 1; otherwise 3 against 5 gives a negative result.
        /// </summary>
        protected override int Compare(object other)
        {
            if (other is not CoreDumpMetaDataLocator coreDumpMetaDataLocator)
            {
                return 1;
            }
            return CoreDumpMetaDataKey.CompareTo(coreDumpMetaDataLocator.CoreDumpMetaDataKey);
        }

        public override string ToString() => $"{Kind}, CoreDumpMetaDataKey: {CoreDumpMetaDataKey}";

        public int CoreDumpMetaDataKey { get; set; }
    }
}

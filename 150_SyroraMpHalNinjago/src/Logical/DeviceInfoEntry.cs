/*
 * Plain data holder pairing an integer key with a file index and a file size.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    internal class DeviceInfoEntry
    {
        public int Key { get; set; }

        public int FileIndex { get; set; }

        public int FileSize { get; set; }
    }
}

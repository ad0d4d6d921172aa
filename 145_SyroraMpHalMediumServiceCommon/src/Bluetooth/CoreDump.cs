/*
 * Holds a core dump's id together with its raw data bytes.
 */
namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
    public class CoreDump
    {
        public int Id { get; set; }
        public byte[] Data { get; set; }
    }
}

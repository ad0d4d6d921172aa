/*
 * Pairs a local address mode with an address, the form IBLEMaster.SetLocalAddressAsync takes and
 * returns; Static is the same value as WriteStatic.
 */
namespace Galmeria.Cosmos
{
    public enum BLELocalAddressType : byte
    {
        WriteStatic             = 0x00,
        GenerateStatic          = 0x01,
        GenerateNonresolvable   = 0x02,
        GenerateResolvable      = 0x03,
        // Names the callers use.
        Static = WriteStatic,
    }

    public struct BLELocalAddress
    {
        public BLELocalAddressType type;
        public BdAddr bdAddr;
    }
}

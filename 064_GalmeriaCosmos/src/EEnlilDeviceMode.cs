/*
 * Names device modes as byte-sized values, with 0xff for unknown.
 */
namespace Galmeria.Cosmos
{
    public enum EEnlilDeviceMode
    {
        LOADER = 0,
        SERVICE = 0x02,
        APPLICATION = 0x01,
        UNKNOWN = 0xff,
    }
}

/*
 * Authentication requirement codes 0x00 to 0x06; MITM_GENERAL_BONDING is the same value as
 * GeneralBondingMitm, 0x05, not a separate code.
 */
namespace Galmeria.Cosmos
{
    public enum AuthRequirements : byte
    {
        NoBondingNoMitm         = 0x00,
        NoBondingMitm           = 0x01,
        DedicatedBondingNoMitm  = 0x02,
        DedicatedBondingMitm    = 0x03,
        GeneralBondingNoMitm    = 0x04,
        GeneralBondingMitm      = 0x05,
        Unknown                 = 0x06,
        // Names the callers use.
        MITM_GENERAL_BONDING = GeneralBondingMitm,
    }
}

/*
 * Maps the chip service's three bond states one-to-one onto BondingState, and any other value
 * throws ArgumentOutOfRangeException.
 */
using System;

namespace Syrora.MpHal.HIConnectionManager;

internal static class ChipBluetoothBondExtension
{
    internal static BondingState ToBondingState(this ChipService.ChipBluetoothBond bondingState)
    {
        switch (bondingState)
        {
            case ChipService.ChipBluetoothBond.BondNone:
                return BondingState.None;
            case ChipService.ChipBluetoothBond.Bonding:
                return BondingState.Bonding;
            case ChipService.ChipBluetoothBond.Bonded:
                return BondingState.Bonded;
            default:
                throw new ArgumentOutOfRangeException(nameof(bondingState));
        }
    }
}

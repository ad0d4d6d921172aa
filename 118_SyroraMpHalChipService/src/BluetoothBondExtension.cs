/*
 * Converts the medium service's Bluetooth bond value into the chip service's equivalent, one to
 * one for NoBond, NewBond and Bonded.
 */
using System;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService
{
    internal static class BluetoothBondExtension
    {
        internal static ChipBluetoothBond ToChipBluetoothBond(this BluetoothBond bondingState)
        {
            switch (bondingState)
            {
                case BluetoothBond.NoBond:
                    return ChipBluetoothBond.NoBond;
                case BluetoothBond.NewBond:
                    return ChipBluetoothBond.NewBond;
                case BluetoothBond.Bonded:
                    return ChipBluetoothBond.Bonded;
                // Any other value, including a number cast to the enum, throws
                // ArgumentOutOfRangeException instead of falling back to a default.
                default:
                    throw new ArgumentOutOfRangeException(nameof(bondingState));
            }
        }
    }
}

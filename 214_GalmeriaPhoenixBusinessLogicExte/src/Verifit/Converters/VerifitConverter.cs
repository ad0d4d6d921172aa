/*
 * Maps level identifiers to fixed integer values and back; any identifier or value outside the
 * listed pairs throws.
 */
using System;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Converters
{
    public static class VerifitConverter
    {
        public static int ConvertLevelIdToInt(LevelId level)
        {
            return level switch
            {
                LevelId.Soft => 50,
                LevelId.Speech => 55,
                LevelId.Loud => 65,
                LevelId.Hard => 75,
                LevelId.Level70 => 70,
                LevelId.Level80 => 80,
                _ => throw new ArgumentOutOfRangeException(nameof(level), "Selected value cannot be converted.")
            };
        }

        public static LevelId ConvertValueToLevelId(int value)
        {
            // Only 50, 55, 65 and 75 map back, so 70 and 80, which Level70 and Level80 produce
            // above, throw here like any other number; a round trip works only for Soft, Speech,
            // Loud and Hard.
            return value switch
            {
                50 => LevelId.Soft,
                55 => LevelId.Speech,
                65 => LevelId.Loud,
                75 => LevelId.Hard,
                _ => throw new ArgumentException("Cannot translate preferred value to enum")
            };
        }
    }
}

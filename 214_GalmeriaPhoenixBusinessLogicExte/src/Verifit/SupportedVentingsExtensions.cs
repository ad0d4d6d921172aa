/*
 * Maps the venting-support enum between the business layer and the hardware abstraction layer, in
 * both directions, by matching member names. Both switches cover the same four members: Unknown,
 * Base, Extended and None. A value that goes business to hardware and back therefore comes out
 * unchanged. Any other value, such as an undefined integer cast to either enum, throws
 * ArgumentOutOfRangeException instead of being passed through.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    using System;

    public static class SupportedVentingsExtensions
    {
        /// <summary>
        /// The input is a hardware-layer value, and Unknown stays Unknown rather than being merged
        /// into None.
        /// </summary>
        public static SupportedVentings ToBusinessLayerEnum(this Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings supportedVentings)
        {
            return supportedVentings switch
            {
                Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.Unknown => SupportedVentings.Unknown,
                Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.Base => SupportedVentings.Base,
                Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.Extended => SupportedVentings.Extended,
                Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.None => SupportedVentings.None,
                _ => throw new ArgumentOutOfRangeException(nameof(supportedVentings))
            };
        }

        /// <summary>
        /// This is the inverse of ToBusinessLayerEnum: each business-layer member maps to the
        /// hardware-layer member with the same name.
        /// </summary>
        public static Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings ToHardwareLayerEnum(this SupportedVentings supportedVentings)
        {
            return supportedVentings switch
            {
                SupportedVentings.Unknown => Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.Unknown,
                SupportedVentings.Base => Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.Base,
                SupportedVentings.Extended => Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.Extended,
                SupportedVentings.None => Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.None,
                _ => throw new ArgumentOutOfRangeException(nameof(supportedVentings))
            };
        }
    }
}

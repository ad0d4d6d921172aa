namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    using System;

    public static class SupportedVentingsExtensions
    {
        /// <summary>
        /// Maps the device-layer venting enum to the business-layer one by member name, not by
        /// numeric value, so the two enums may order their members differently.
        /// </summary>
        public static SupportedVentings ToBusinessLayerEnum(this Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings supportedVentings)
        {
            return supportedVentings switch
            {
                Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.Multi => SupportedVentings.Multi,
                Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.Closed => SupportedVentings.Closed,
                Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.Open => SupportedVentings.Open,
                _ => throw new ArgumentOutOfRangeException(nameof(supportedVentings))
            };
        }

        /// <summary>
        /// This is the inverse of ToBusinessLayerEnum; a member added to one enum must be added to
        /// both switches or the conversion throws.
        /// </summary>
        public static Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings ToHardwareLayerEnum(this SupportedVentings supportedVentings)
        {
            return supportedVentings switch
            {
                SupportedVentings.Multi => Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.Multi,
                SupportedVentings.Closed => Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.Closed,
                SupportedVentings.Open => Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.SupportedVentings.Open,
                _ => throw new ArgumentOutOfRangeException(nameof(supportedVentings))
            };
        }
    }
}

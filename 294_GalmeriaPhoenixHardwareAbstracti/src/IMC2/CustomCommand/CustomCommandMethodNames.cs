/*
 * String constants naming the custom commands, one per operation. Each constant's value is spelled
 * exactly like its identifier, so renaming a constant's value changes the name sent or matched.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand
{
    public static class CustomCommandMethodNames
    {
        /// <summary>
        /// Four constants cover the probe-guide steps (prepare, start, stop, close). The rest cover
        /// discovery, calibration, target and prescription exchange.
        /// </summary>
        public const string CloseProbeGuide = "CloseProbeGuide";
        public const string Discovery = "Discovery";
        public const string GetCalibration = "GetCalibration";
        public const string GetTarget = "GetTarget";
        public const string GetTargetInfo = "GetTargetInfo";
        public const string PrepareProbeGuide = "PrepareProbeGuide";
        public const string SetPrescription = "SetPrescription";
        public const string SetTarget = "SetTarget";
        public const string StartProbeGuide = "StartProbeGuide";
        public const string StopProbeGuide = "StopProbeGuide";
    }
}

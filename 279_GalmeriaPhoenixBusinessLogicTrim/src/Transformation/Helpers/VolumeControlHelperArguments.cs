/*
 * Inputs for the volume-control limit calculator: the reserve-gain settings as strings, and the
 * per-frequency gain and vent-compensation vectors.
 */
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    public class VolumeControlLimitReserveGainArguments
    {
        public string? ReserveGain { get; set; }
        public string? ReserveGainType { get; set; }
    }

    public class VolumeControlLimitsArguments
    {
        /// <summary>
        /// The vectors are combined by index. MaxGainLimit must not be longer than the shortest of
        /// SoftGain and the two compensation vectors.
        /// </summary>
        public double[] MaxGainLimit { get; set; }
        public double[] SoftGain { get; set; }
        public double[] LinearVentCompensation { get; set; }
        public double[] NonLinearVentCompensation { get; set; }
        public HipcConfiguration HiKey { get; set; }
    }
}

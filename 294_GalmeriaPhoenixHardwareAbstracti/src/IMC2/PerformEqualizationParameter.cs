/*
 * Argument for PerformEqualization. The Equalization names are aliases: EqualizationNormal equals
 * the enabled value 0 and EqualizationSuppressed equals the disabled value 1.
 */
using Himsa.IMC2.DataDefinitions;
using Himsa.Noah.IMC;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    public enum PerformEqualizationParameter
    {
        PerformInSituCalibrationIsEnabled,
        PerformInSituCalibrationIsDisabled,
        EqualizationNormal = PerformInSituCalibrationIsEnabled,
        EqualizationSuppressed = PerformInSituCalibrationIsDisabled
    }
}

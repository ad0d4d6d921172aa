/*
 * Declares the volume control limit math: local minimum and maximum limits from reserve gain
 * arguments, HIPC configuration and HCP step limits, a raw maximum taking neither of the last two,
 * a step-to-dB conversion per reserve gain type, and a check of whether the limit can be adjusted.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    public interface IVolumeControlLimitCalculator
    {
        double GetVolumeControlMinLimitLocal(VolumeControlLimitReserveGainArguments reserveGainArguments, HipcConfiguration hipcConfiguration, double MinLimitHCPInSteps);

        double GetVolumeControlMaxLimitLocalRaw(VolumeControlLimitsArguments volumeControlLimitsArguments,
            VolumeControlLimitReserveGainArguments reserveGainArguments);

        double GetVolumeControlMaxLimitLocal(VolumeControlLimitsArguments volumeControlLimitsArguments,
            VolumeControlLimitReserveGainArguments reserveGainArguments, HipcConfiguration hipcConfiguration, double MaxLimitHCPInSteps);

        double GetVolumeControlDbForStep(int stepNumber, string reserveGainType);

        bool IsLimitAdjustable(HipcConfiguration hipcConfiguration);
    }
}

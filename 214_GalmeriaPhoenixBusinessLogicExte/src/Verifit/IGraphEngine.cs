/*
 * Builds sided audiogram spectra and MeasurementData for measurements or targets from measurement
 * outputs. The audiogram builder also takes previously restored audiograms and the sides to cover.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    internal interface IGraphEngine
    {
        Sideable<VerifitSpectrum[]> ConstructAudiogramData(MeasurementOutput[] outputs, Sideable<VerifitSpectrum[]> restoredAudiograms, StrictSide[] sides);
        MeasurementData ConstructMeasurementData(MeasurementOutput[] outputs, MeasurementContext context);
        /// <summary>
        /// Works from a single measurement and a verification flag instead of an output array and
        /// context.
        /// </summary>
        MeasurementData ConstructMeasurementData(MeasurementBase output, bool isVerificationMeasurement);
        MeasurementData ConstructTargetData(MeasurementOutput[] outputs, MeasurementContext context);
    }
}

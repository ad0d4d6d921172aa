/*
 * Transforms stIG spectra into a new Spectrum array for the device type named by
 * HearingDeviceType, using fitting and real-ear inputs.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    internal interface IGainTransformer
    {
        string HearingDeviceType { get; }
        Spectrum[] TransformStIG2PIG(HipcConfiguration instrument, Spectrum[] stIG, Spectrum[] inputLevel, RealEarData realEarData, int ageInMonths, GenderId gender, string fittingRationaleName);
    }
}

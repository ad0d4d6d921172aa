/*
 * Gain transformer that AcousticalTransformationEngine picks when the instrument's device type is
 * the BAHS tag. It applies no stIG-to-PIG conversion.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    [ExportAttribute(typeof(IGainTransformer), IsSingleton = true)]
    internal class BAHSGainTransformer : IGainTransformer
    {
        public string HearingDeviceType { get => "HIPC.HearingDeviceType.BAHS"; }

        public Spectrum[] TransformStIG2PIG(HipcConfiguration instrument, Spectrum[] stIG, Spectrum[] inputLevel, RealEarData realEarData, int ageInMonths, GenderId gender, string fittingRationaleName)
        {
            // Returns the same array it was given and ignores every other argument.
            return stIG;
        }
    }
}

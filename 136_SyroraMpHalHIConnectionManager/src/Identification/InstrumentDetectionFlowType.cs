/*
 * Kinds of identification flow, with None as the default value zero.
 */
namespace Syrora.MpHal.HIConnectionManager.Identification
{
    public enum InstrumentDetectionFlowType
    {
        None,
        Cosmic,
        Phoenix,
        Fusion,
        Legacy,
        PhoenixPartial,
    }
}

/*
 * Binds the detect-info decoding base to "detect_info.get_hiid", which selects operation code 3.
 */
using Syrora.MpHal.Ninjago.DetectionHelper;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public class DetectInfoGetHiidInterceptor : DetectInfoInterceptorBase
    {
        public DetectInfoGetHiidInterceptor(IDetectInfoDecoder detectInfoDecoder)
            : base(detectInfoDecoder, "detect_info.get_hiid")
        {
        }
    }
}

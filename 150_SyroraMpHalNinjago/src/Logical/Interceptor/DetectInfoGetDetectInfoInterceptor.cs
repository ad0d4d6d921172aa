/*
 * Binds the detect-info decoding base to "detect_info.get_detect_info", which selects operation
 * code 0.
 */
using Syrora.MpHal.Ninjago.DetectionHelper;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public class DetectInfoGetDetectInfoInterceptor : DetectInfoInterceptorBase
    {
        public DetectInfoGetDetectInfoInterceptor(IDetectInfoDecoder detectInfoDecoder)
            : base(detectInfoDecoder, "detect_info.get_detect_info")
        {
        }
    }
}

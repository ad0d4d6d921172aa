/*
 * Binds the detect-info decoding base to "detect_info.get_ssm_info", which selects operation code
 * 2.
 */
using Syrora.MpHal.Ninjago.DetectionHelper;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public class DetectInfoGetSsmInfoInterceptor : DetectInfoInterceptorBase
    {
        public DetectInfoGetSsmInfoInterceptor(IDetectInfoDecoder detectInfoDecoder)
            : base(detectInfoDecoder, "detect_info.get_ssm_info")
        {
        }
    }
}

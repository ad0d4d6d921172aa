/*
 * Binds the detect-info decoding base to "detect_info.get_version", which selects operation code
 * 1.
 */
using Syrora.MpHal.Ninjago.DetectionHelper;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public class DetectInfoGetVersionInterceptor : DetectInfoInterceptorBase
    {
        public DetectInfoGetVersionInterceptor(IDetectInfoDecoder detectInfoDecoder)
            : base(detectInfoDecoder, "detect_info.get_version")
        {
        }
    }
}

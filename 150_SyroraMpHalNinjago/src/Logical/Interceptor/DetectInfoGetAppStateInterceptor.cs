/*
 * Binds the detect-info decoding base to "detect_info.get_app_state", which selects operation code
 * 4.
 */
using Syrora.MpHal.Ninjago.DetectionHelper;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public class DetectInfoGetAppStateInterceptor : DetectInfoInterceptorBase
    {
        public DetectInfoGetAppStateInterceptor(IDetectInfoDecoder detectInfoDecoder)
            : base(detectInfoDecoder, "detect_info.get_app_state")
        {
        }
    }
}

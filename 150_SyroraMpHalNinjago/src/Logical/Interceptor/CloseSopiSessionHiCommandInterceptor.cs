/*
 * Turns off NVRAM runtime caching when "session.close_session" is intercepted, and does nothing if
 * no chip cache is given.
 */
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public class CloseSopiSessionHiCommandInterceptor : IHICommandCacheAwareInterceptor
    {
        public string CommandName
        {
            get => "session.close_session";
        }

        public void Execute(IHICommand command, IChipCache chipCache)
        {
            chipCache?.ToggleNvRamRuntimeCaching(false);
        }
    }
}

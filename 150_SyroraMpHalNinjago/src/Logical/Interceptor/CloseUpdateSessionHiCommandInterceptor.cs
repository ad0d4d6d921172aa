/*
 * Turns off NVRAM runtime caching when "dfu_server.close_update_session" is intercepted; unlike
 * the session-close interceptor, there is no null check on the cache.
 */
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public class CloseUpdateSessionHiCommandInterceptor : IHICommandCacheAwareInterceptor
    {
        public string CommandName
        {
            get => "dfu_server.close_update_session";
        }

        public void Execute(IHICommand command, IChipCache chipCache)
        {
            chipCache.ToggleNvRamRuntimeCaching(false);
        }
    }
}

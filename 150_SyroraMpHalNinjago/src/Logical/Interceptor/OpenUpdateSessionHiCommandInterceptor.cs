/*
 * When "dfu_server.open_update_session" is intercepted, turns on NVRAM runtime caching
 * unconditionally, without looking at the command's inputs.
 */
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public class OpenUpdateSessionHiCommandInterceptor : IHICommandCacheAwareInterceptor
    {
        public string CommandName
        {
            get => "dfu_server.open_update_session";
        }

        public void Execute(IHICommand command, IChipCache chipCache)
        {
            chipCache.ToggleNvRamRuntimeCaching(true);
        }
    }
}

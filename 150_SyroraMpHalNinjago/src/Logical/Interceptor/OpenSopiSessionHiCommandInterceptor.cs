/*
 * When "session.open_session" is intercepted, turns on NVRAM runtime caching only for session
 * types 1 and 2 and leaves caching unchanged for any other type.
 */
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public class OpenSopiSessionHiCommandInterceptor : IHICommandCacheAwareInterceptor
    {
        public string CommandName
        {
            get => "session.open_session";
        }

        public void Execute(IHICommand command, IChipCache chipCache)
        {
            var sessionType = (int)command.Input["session_type"];

            if (sessionType is 1 or 2)
            {
                chipCache.ToggleNvRamRuntimeCaching(true);
            }
        }
    }
}

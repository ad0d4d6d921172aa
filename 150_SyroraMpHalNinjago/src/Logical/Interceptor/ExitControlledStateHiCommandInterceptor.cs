/*
 * When "session.exit_controlled_state" is intercepted, tells the chip cache that controlled state
 * was left; the command itself is not read.
 */
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public class ExitControlledStateHiCommandInterceptor : IHICommandCacheAwareInterceptor
    {
        public string CommandName
        {
            get => "session.exit_controlled_state";
        }

        public void Execute(IHICommand command, IChipCache chipCache)
        {
            chipCache.UpdateAfterExitControlledState();
        }
    }
}

/*
 * When "session.enter_controlled_state" is intercepted, reads the "boot_record_key" input and
 * tells the chip cache that controlled state was entered for that file.
 */
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public class EnterControlledStateHiCommandInterceptor : IHICommandCacheAwareInterceptor
    {
        public string CommandName
        {
            get => "session.enter_controlled_state";
        }

        public void Execute(IHICommand command, IChipCache chipCache)
        {
            // Unboxing to int throws if the input is missing or holds another type.
            var file = (int)command.Input["boot_record_key"];

            chipCache.UpdateAfterEnterControlledState(file);
        }
    }
}

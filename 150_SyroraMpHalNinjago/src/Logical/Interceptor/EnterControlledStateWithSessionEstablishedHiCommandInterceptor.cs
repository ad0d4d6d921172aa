/*
 * When "app_commands.fitting_support.establish_session" is intercepted, takes the file from the
 * "boot_file_index" input and updates the chip cache as if controlled state had been entered.
 */
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    public class EnterControlledStateWithSessionEstablishedHiCommandInterceptor : IHICommandCacheAwareInterceptor
    {
        public string CommandName
        {
            get => "app_commands.fitting_support.establish_session";
        }

        public void Execute(IHICommand command, IChipCache chipCache)
        {
            var file = (int)command.Input["boot_file_index"];

            chipCache.UpdateAfterEnterControlledState(file);
        }
    }
}

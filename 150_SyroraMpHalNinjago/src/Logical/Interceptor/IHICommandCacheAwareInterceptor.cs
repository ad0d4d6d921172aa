using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    /// <summary>
    /// Interceptor to be executed when an HI command is scheduled to execute.
    /// </summary>
    public interface IHICommandCacheAwareInterceptor : IHICommandInterceptor
    {
        /// <summary>
        /// Executes prior to scheduling of execution of a HI Command.
        /// </summary>
        /// <param name="command">HI command to potentially or actually modify</param>
        void Execute(IHICommand command, IChipCache chipCache);
    }
}

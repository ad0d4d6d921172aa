/*
 * Registers the command layer with a DryIoc container: the command executor and command factory as
 * shared singletons, and the queue, the three execution strategies and the strategy factory under
 * the container's default reuse.
 */
using DryIoc;
using Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure.ExecutionStrategy;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command;

internal static class Composition
{
    public static void Register(IRegistrator registrator)
    {
        registrator.Register<IHiCommandExecutor, HiCommandExecutor>(Reuse.Singleton);

        registrator.Register<IHiCommandFactory, HiCommandFactory>(Reuse.Singleton);

        registrator.Register<ICommandQueue, CommandQueue>();
        registrator.Register<MultiChannelExecutionStrategy>();
        registrator.Register<BlockingExecutionStrategy>();
        registrator.Register<SequentialExecutionStrategy>();
        registrator.Register<ICommandExecutionStrategyFactory, CommandExecutionStrategyFactory>();
    }
}

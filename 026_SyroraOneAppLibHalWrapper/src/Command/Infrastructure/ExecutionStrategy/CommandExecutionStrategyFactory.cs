/*
 * Maps an execution mode to a strategy: RemoteFitting to blocking, Wfu to sequential, and every
 * other mode to the multi-channel strategy.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure.ExecutionStrategy;

internal sealed class CommandExecutionStrategyFactory(
    Func<BlockingExecutionStrategy> _blockingStrategyFactory,
    Func<SequentialExecutionStrategy> _sequentialStrategyFactory,
    Func<MultiChannelExecutionStrategy> _dualChannelStrategyFactory) : ICommandExecutionStrategyFactory
{
    /// <summary>
    /// Each call invokes the matching delegate; HiCommandExecutor disposes the returned strategy
    /// when it switches modes.
    /// </summary>
    public ICommandExecutionStrategy CreateExecutionStrategy(CommandExecutionMode commandExecutionMode)
    {
        return commandExecutionMode switch
        {
            CommandExecutionMode.RemoteFitting => _blockingStrategyFactory(),
            CommandExecutionMode.Wfu => _sequentialStrategyFactory(),
            _ => _dualChannelStrategyFactory(),
        };
    }
}

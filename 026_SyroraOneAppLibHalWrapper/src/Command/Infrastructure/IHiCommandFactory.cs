/*
 * Creates commands by type, and the generic constraints tie each command to its parameter and
 * result types.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure;

public interface IHiCommandFactory
{
    T CreateCommand<T, TParam, TResult>() where T : class, IHiCommand<TParam, TResult>;

    T CreateStateChangingCommand<T, TParam>() where T : class, IStateChangingCommand<TParam>;
}

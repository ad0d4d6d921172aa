/*
 * Queue that accepts an untyped wrapped command and is disposed asynchronously.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure;

internal interface ICommandQueue : IAsyncDisposable
{
    Task Enqueue(HalCommandWrapper wrappedCommand);
}

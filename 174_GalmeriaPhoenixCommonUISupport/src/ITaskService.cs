/*
 * Mirrors the shapes of Task.Run and Task.Delay behind an interface. Run comes with or without a
 * cancellation token or a result, and Delay takes milliseconds or a TimeSpan.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface ITaskService
{
    Task Run(Action action);

    /// <summary>
    /// A call with only an action binds to the one-argument overload above, because C# prefers the
    /// candidate that needs no default arguments.
    /// </summary>
    Task Run(Action action, CancellationToken cancellationToken = default);

    Task<T> Run<T>(Func<T> func);

    Task Delay(int millisecondsDelay, CancellationToken cancellationToken);

    Task Delay(TimeSpan delay, CancellationToken cancellationToken);
}

/*
 * Carries a command's outcome as a success, failure or cancellation flag with an optional
 * exception, and outside derived types is built through the static factories.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command;

[Open]
public class CommandResult
{
    protected CommandResult(ResultType resultType, Exception? exception)
    {
        ResultType = resultType;
        Exception = exception;
    }

    public ResultType ResultType { get; }
    public Exception? Exception { get; }

    public static CommandResult Success() => new(ResultType.Success, null);
    public static CommandResult Failure(Exception ex) => new(ResultType.Failure, ex);
    /// <summary>
    /// Cancellation also attaches a new OperationCanceledException, so Exception is non-null for
    /// both failure and cancellation.
    /// </summary>
    public static CommandResult Cancelled() => new(ResultType.Cancelled, new OperationCanceledException());
}

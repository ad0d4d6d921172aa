/*
 * Adds a typed payload to CommandResult; the failure and cancellation factories hide the base ones
 * so callers get the generic type.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Command;

public sealed class CommandResult<T> : CommandResult
{
    private CommandResult(ResultType resultType, Exception? exception, T result) : base(resultType, exception)
    {
        Result = result;
    }

    private CommandResult(ResultType resultType, Exception? exception) : base(resultType, exception)
    {
        // Reading Result on a failed or cancelled result gives the type's default, such as null or
        // zero, rather than throwing.
        Result = default!;
    }

    public T Result { get; }

    public static CommandResult<T> Success(T result) => new(ResultType.Success, null, result);
    public new static CommandResult<T> Failure(Exception ex) => new(ResultType.Failure, ex);
    public new static CommandResult<T> Cancelled() => new(ResultType.Cancelled, new OperationCanceledException());
}

namespace Galmeria.Phoenix;

/// <summary>
/// The outcome of a query: either a value or an error, never both.
/// </summary>
public class Result<T, TError>
{
    protected Result(bool isSuccess, T value, TError error)
    {
        this.IsSuccess = isSuccess;
        this.Value = value;
        this.Error = error;
    }

    public bool IsSuccess { get; }

    public T Value { get; }

    public TError Error { get; }

    public static Result<T, TError> Success(T value) => new Result<T, TError>(true, value, default);

    public static Result<T, TError> Failure(TError error) => new Result<T, TError>(false, default, error);

    public static implicit operator Result<T, TError>(T value) => Success(value);

    public static implicit operator Result<T, TError>(TError error) => Failure(error);

    public Result<T, TError> WhenSuccess(Action<T> action)
    {
        if (this.IsSuccess)
        {
            action(this.Value);
        }

        return this;
    }

    public Result<T, TError> WhenError(Action<TError> action)
    {
        if (!this.IsSuccess)
        {
            action(this.Error);
        }

        return this;
    }

    public T OrElse(T other) => this.IsSuccess ? this.Value : other;

    public T OrElse(Func<TError, T> other) => this.IsSuccess ? this.Value : other(this.Error);

    /// <summary>
    /// The value; an error is thrown (180's in-situ audiometry reads the sound-level safety limit so).
    /// </summary>
    public T OrThrow() => this.IsSuccess ? this.Value : throw new InvalidOperationException(this.Error?.ToString());
}

/// <summary>
/// The outcome of a query whose error is told as a message.
/// </summary>
public class Result<T> : Result<T, string>
{
    private Result(bool isSuccess, T value, string error)
        : base(isSuccess, value, error)
    {
    }

    public static new Result<T> Success(T value) => new Result<T>(true, value, null);

    public static new Result<T> Failure(string error) => new Result<T>(false, default, error ?? string.Empty);

    public static implicit operator Result<T>(T value) => Success(value);

    public new Result<T> WhenSuccess(Action<T> action)
    {
        base.WhenSuccess(action);
        return this;
    }

    public new Result<T> WhenError(Action<string> action)
    {
        base.WhenError(action);
        return this;
    }
}

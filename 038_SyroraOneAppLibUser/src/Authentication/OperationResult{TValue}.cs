/*
 * Generic result that adds a value, either the success value or a fallback given on failure, and
 * an optional error code. GetValueOrThrow turns a failure into an OperationFailedException, which
 * callers such as the authentication manager catch and map. The static factories build instances
 * through the private constructors.
 */
using System.Diagnostics.CodeAnalysis;
using Syrora.OneApp.Lib.User.Contracts.Authentication;

namespace Syrora.OneApp.Lib.User.Authentication;

public sealed class OperationResult<TValue> : OperationResult
{
    /// <summary>
    /// On failure this holds the fallback value when one was given, and default(TValue) otherwise.
    /// </summary>
    private readonly TValue _value;

    public TValue Value => _value;

    public string? ErrorCode { get; }

    /// <summary>
    /// Overridden only to add the attribute, so after a true check the compiler treats Value as
    /// non-null.
    /// </summary>
    [MemberNotNullWhen(true, nameof(Value))]
    public override bool IsSuccess
    {
        [MemberNotNullWhen(true, nameof(Value))]
        get
        {
            return base.IsSuccess;
        }
    }

    private OperationResult(TValue successValue)
        : base(isSuccess: true)
    {
        _value = successValue;
    }

    private OperationResult(string errorMessage)
        : base(errorMessage)
    {
        _value = default(TValue);
    }

    private OperationResult(string errorMessage, TValue fallbackValue)
        : base(errorMessage)
    {
        _value = fallbackValue;
    }

    private OperationResult(string errorMessage, string errorCode)
        : base(errorMessage)
    {
        _value = default(TValue);
        ErrorCode = errorCode;
    }

    /// <summary>
    /// Example: Failed&lt;int&gt;("x", 5).GetValueOrThrow() throws, and Value still returns 5.
    /// </summary>
    public TValue GetValueOrThrow()
    {
        if (IsSuccess == false)
            return ThrowOperationFailedException();

        return Value;
    }

    private TValue ThrowOperationFailedException()
    {
        if (ErrorCode != null)
            throw new OperationFailedException(ErrorMessage, ErrorCode);

        // When no error code was given, the exception carries an empty code.
        throw new OperationFailedException(ErrorMessage, "");
    }

    /// <summary>
    /// T is independent of TValue; the new modifier hides the base factories, and the private
    /// constructors stay reachable because they belong to the same generic class.
    /// </summary>
    public new static OperationResult<T> Success<T>(T value)
    {
        return new OperationResult<T>(value);
    }

    public new static OperationResult<T> Failed<T>(string errorMessage)
    {
        return new OperationResult<T>(errorMessage);
    }

    public new static OperationResult<T> Failed<T>(string errorMessage, string errorCode)
    {
        return new OperationResult<T>(errorMessage, errorCode);
    }

    public new static OperationResult<T> Failed<T>(string errorMessage, T fallbackValue)
    {
        return new OperationResult<T>(errorMessage, fallbackValue);
    }
}

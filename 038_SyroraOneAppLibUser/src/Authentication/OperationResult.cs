/*
 * Base result type carrying either success or an error message, with static factories that also
 * build the value-carrying generic subclass. The FromFailedResult methods turn a failed result
 * into a failed generic result of another type, keeping the message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.User.Authentication;

[Open]
public class OperationResult
{
    /// <summary>
    /// Success is the flag set by the success constructor; results built from an error message
    /// report false, and the attribute tells the compiler ErrorMessage is then non-null.
    /// </summary>
    [MemberNotNullWhen(false, nameof(ErrorMessage))]
    public virtual bool IsSuccess { get; }

    public string ErrorMessage { get; }

    protected OperationResult(bool isSuccess)
    {
        IsSuccess = isSuccess;
    }

    protected OperationResult(string errorMessage)
    {
        ErrorMessage = errorMessage;
    }

    public static OperationResult Success()
    {
        return new OperationResult(isSuccess: true);
    }

    public static OperationResult<T> Success<T>(T value)
    {
        return OperationResult<T>.Success(value);
    }

    public static OperationResult Failed(string errorMessage)
    {
        return new OperationResult(errorMessage);
    }

    public static OperationResult<T> Failed<T>(string errorMessage)
    {
        return OperationResult<T>.Failed<T>(errorMessage);
    }

    public static OperationResult<T> Failed<T>(string errorMessage, string errorCode)
    {
        return OperationResult<T>.Failed<T>(errorMessage, errorCode);
    }

    public static OperationResult<T> Failed<T>(string errorMessage, T fallbackValue)
    {
        return OperationResult<T>.Failed<T>(errorMessage, fallbackValue);
    }

    /// <summary>
    /// Only failed results may be converted; a successful source throws InvalidOperationException,
    /// since there is no value to carry over.
    /// </summary>
    public static OperationResult<TOut> FromFailedResult<TOut>(OperationResult operationResult)
    {
        if (!operationResult.IsSuccess)
        {
            return Failed<TOut>(GetErrorMessage(operationResult));
        }

        throw FailedConvertException();
    }

    public static OperationResult<TOut> FromFailedResult<TOut>(OperationResult operationResult, TOut fallbackValue)
    {
        if (!operationResult.IsSuccess)
        {
            return Failed<TOut>(GetErrorMessage(operationResult), fallbackValue);
        }

        throw FailedConvertException();
    }

    private static InvalidOperationException FailedConvertException()
    {
        return new InvalidOperationException("Cannot create failed result from successful result");
    }

    private static string GetErrorMessage(OperationResult operationResult)
    {
        // Example: a failure created with a null message still converts with the text "Operation
        // failed".
        return operationResult.ErrorMessage ?? "Operation failed";
    }
}

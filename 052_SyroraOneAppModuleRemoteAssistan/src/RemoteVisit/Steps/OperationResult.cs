/*
 * Holds either an error or a success value, with a flag choosing which side is live and the other
 * field left at its default. Callers create one through Success, Error or the implicit
 * conversions. They then read it only through MapSuccess, MapError, Match and the Do methods. Each
 * of these calls the delegate for the live side alone, so the dead side's default is never handed
 * out.
 */
using System;
using System.Collections.Generic;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

public class OperationResult<TError, TSuccess> : IEquatable<OperationResult<TError, TSuccess>>
{
    private readonly TError _errorValue;

    private readonly TSuccess _successValue;

    private readonly bool _isResult;

    private TError ErrorValue => _errorValue;

    private TSuccess SuccessValue => _successValue;

    private OperationResult(TError errorValue)
    {
        _successValue = default!;
        _errorValue = errorValue;
        _isResult = false;
    }

    private OperationResult(TSuccess successValue)
    {
        _successValue = successValue;
        _errorValue = default!;
        _isResult = true;
    }

    public static OperationResult<TError, TSuccess> Success(TSuccess success)
    {
        return new OperationResult<TError, TSuccess>(success);
    }

    public static OperationResult<TError, TSuccess> Error(TError error)
    {
        return new OperationResult<TError, TSuccess>(error);
    }

    /// <summary>
    /// An error is copied into a new result typed for TRet. A chain of MapSuccess calls therefore
    /// stops running mappers after the first error but still carries that error to the end.
    /// </summary>
    public OperationResult<TError, TRet> MapSuccess<TRet>(Func<TSuccess, OperationResult<TError, TRet>> mapper)
    {
        return _isResult
            ? mapper(SuccessValue)
            : OperationResult<TError, TRet>.Error(ErrorValue);
    }

    public OperationResult<TRet, TSuccess> MapError<TRet>(Func<TError, OperationResult<TRet, TSuccess>> mapper)
    {
        // The success value is returned through the implicit conversion from TSuccess.
        return _isResult
            ? SuccessValue
            : mapper(ErrorValue);
    }

    public TRet Match<TRet>(Func<TSuccess, TRet> successMatch, Func<TError, TRet> errorMatch) => _isResult
        ? successMatch(SuccessValue)
        : errorMatch(ErrorValue);

    public void DoOnSuccess(Action<TSuccess> successMatch)
    {
        if (_isResult)
        {
            successMatch(SuccessValue);
        }
    }

    public void DoOnError(Action<TError> errorMatch)
    {
        if (!_isResult)
        {
            errorMatch(ErrorValue);
        }
    }

    public static implicit operator OperationResult<TError, TSuccess>(TSuccess result)
    {
        return Success(result);
    }

    public static implicit operator OperationResult<TError, TSuccess>(TError result)
    {
        return Error(result);
    }

    public bool Equals(OperationResult<TError, TSuccess>? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // The dead side holds its default in both instances, so once the flags match, comparing
        // both fields amounts to comparing the live values. For example, two Success(5) results
        // are equal.
        return _isResult == other._isResult
            && EqualityComparer<TError>.Default.Equals(ErrorValue, other.ErrorValue)
            && EqualityComparer<TSuccess>.Default.Equals(SuccessValue, other.SuccessValue);
    }
}

/*
 * Converts a PCS query result into the package-level FetchDataResult, carrying over the HTTP
 * status code, error message and exception while replacing the data with a caller-supplied value.
 * The private enum mapping pairs each of the five known PcsResult values with the Result of the
 * same name and throws InvalidEnumArgumentException for any other value.
 */
using System;
using System.ComponentModel;
using Syrora.MpConfig.Core;

namespace Syrora.MpConfig.PackageUpdates
{
    internal static class FetchDataResultHelper
    {
        internal static FetchDataResult<FinalT> Into<OriginT, FinalT>(this PcsQueryResult<OriginT> dataResult, FinalT finalData)
        {
            return new()
            {
                Data = finalData,
                Result = Into(dataResult.Result),
                HttpStatusCode = dataResult.HttpStatusCode,
                ErrorMessage = dataResult.ErrorMessage,
                Exception = dataResult.Exception,
            };
        }

        private static Result Into(this PcsResult pcsQueryResult)
        {
            return pcsQueryResult switch
            {
                PcsResult.Success => Result.Success,
                PcsResult.Failed => Result.Failed,
                PcsResult.NoInternetConnection => Result.NoInternetConnection,
                PcsResult.NoValidResponse => Result.NoValidResponse,
                PcsResult.UnknownFailure => Result.UnknownFailure,
                _ => throw new InvalidEnumArgumentException(nameof(pcsQueryResult)),
            };
        }
    }
}

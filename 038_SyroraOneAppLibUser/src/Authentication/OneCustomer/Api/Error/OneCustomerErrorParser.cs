/*
 * Turns a failed Refit call into a OneCustomerDto by reading the error body as a string
 * dictionary, falling back to a BadRequest result.
 */
using Refit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.Error;

internal static class OneCustomerErrorParser
{
    /// <summary>
    /// A property, so each access creates a new instance.
    /// </summary>
    private static OneCustomerDto DefaultCustomer => new(OneCustomerErrorCode.BadRequest, "Bad request");
    private const string CodeKey = "code";
    private const string ErrorKey = "error";

    internal static async Task<OneCustomerDto> FromApiExceptionAsync(ApiException exception)
    {
        try
        {
            var dict = await exception.GetContentAsAsync<Dictionary<string, string>>();
            // Both keys must be present, and the code must match an enum member name exactly
            // (case-sensitive) or be a numeric value; otherwise the default is returned.
            if (dict != null && dict.TryGetValue(CodeKey, out var codeToString) && dict.TryGetValue(ErrorKey, out var error) && Enum.TryParse(codeToString, false, out OneCustomerErrorCode code))
            {
                return new OneCustomerDto(code, error);
            }
        }
        catch
        {
            // ignored
        }

        return DefaultCustomer;
    }
}

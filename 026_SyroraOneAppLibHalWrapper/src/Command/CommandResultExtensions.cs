/*
 * Extracts a typed result and falls back to the given default when the result is null,
 * unsuccessful, or holds a null value.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Command;

public static class CommandResultExtensions
{
    public static T GetResultOrDefault<T>(this CommandResult<T> result, T defaultValue)
    {
        if (result == null || result.ResultType != ResultType.Success || result.Result == null)
        {
            return defaultValue;
        }
            
        return result.Result;
    }
}

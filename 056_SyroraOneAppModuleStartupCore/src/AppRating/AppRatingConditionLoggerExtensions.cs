/*
 * Logs, at debug level, whether an app rating condition passed or failed, naming the condition by
 * the class name of its type argument.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;

namespace Syrora.OneApp.Module.Startup.Core.AppRating;

public static class AppRatingConditionLoggerExtensions
{
    public static void LogConditionStatus<T>(this IAppLogger<T> logger, bool status) where T : IAppRatingCondition
    {
        string statusReadable = status == true ? "Passed" : "Failed";
        logger.Debug("App rating condition {name} status: {statusReadable}", new object[] { typeof(T).Name, statusReadable });
    }
}

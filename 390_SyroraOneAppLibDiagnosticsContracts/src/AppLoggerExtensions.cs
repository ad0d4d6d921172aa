/*
 * Turns short logging calls into IAppLogger's form of template, value array and caller name, with
 * CallerMemberName filling in the method that logged. Plain messages pass the cached
 * Array.Empty<object>(); templated forms copy their typed values into a new object array, boxing
 * value types. The LogOperation and LogConditionStatus helpers fix a template whose first value is
 * the caller name and whose second holds the details or the status.
 */
using System.Runtime.CompilerServices;

namespace Syrora.OneApp.Lib.Diagnostics.Contracts;

/// <summary>
/// The short forms of <see cref="IAppLogger"/>: a plain message or a template with one value, and
/// the operation start/end/failure entries.
/// </summary>
public static class AppLoggerExtensions
{
    /// <summary>
    /// With no values, the message goes through as a template with an empty value array; the
    /// compiler supplies callerMemberName.
    /// </summary>
    public static void Debug(this IAppLogger logger, string message, [CallerMemberName] string callerMemberName = "") =>
        logger.Debug(message, Array.Empty<object>(), callerMemberName);

    /// <summary>
    /// Priority 1 makes this overload win when a second string argument would also fit the plain
    /// overload's callerMemberName. Without it, logger.Debug("Loaded {File}", path) would bind path
    /// as the caller name and log the template unfilled. With it, path becomes the template's one
    /// value and the caller name is still filled in.
    /// </summary>
    [OverloadResolutionPriority(1)]
    public static void Debug<T>(this IAppLogger logger, string format, T propertyValue, [CallerMemberName] string callerMemberName = "") =>
        logger.Debug(format, new object[] { propertyValue }, callerMemberName);

    public static void Information(this IAppLogger logger, string message, [CallerMemberName] string callerMemberName = "") =>
        logger.Information(message, Array.Empty<object>(), callerMemberName);

    /// <summary>
    /// The same priority rule as for Debug: a string value goes into the template, not into the
    /// caller name.
    /// </summary>
    [OverloadResolutionPriority(1)]
    public static void Information<T>(this IAppLogger logger, string format, T propertyValue, [CallerMemberName] string callerMemberName = "") =>
        logger.Information(format, new object[] { propertyValue }, callerMemberName);

    public static void Warning(this IAppLogger logger, string message, [CallerMemberName] string callerMemberName = "") =>
        logger.Warning(message, Array.Empty<object>(), callerMemberName);

    [OverloadResolutionPriority(1)]
    public static void Warning<T>(this IAppLogger logger, string format, T propertyValue, [CallerMemberName] string callerMemberName = "") =>
        logger.Warning(format, new object[] { propertyValue }, callerMemberName);

    /// <summary>
    /// The exception is passed on beside the message, with an empty value array.
    /// </summary>
    public static void Warning(this IAppLogger logger, Exception exception, string message, [CallerMemberName] string callerMemberName = "") =>
        logger.Warning(exception, message, Array.Empty<object>(), callerMemberName);

    /// <summary>
    /// Priority 1 keeps Warning(ex, "Retry {Count}", "x") from binding "x" as the caller name of
    /// the overload above.
    /// </summary>
    [OverloadResolutionPriority(1)]
    public static void Warning<T>(this IAppLogger logger, Exception exception, string format, T propertyValue, [CallerMemberName] string callerMemberName = "") =>
        logger.Warning(exception, format, new object[] { propertyValue }, callerMemberName);

    public static void Error(this IAppLogger logger, string message, [CallerMemberName] string callerMemberName = "") =>
        logger.Error(message, Array.Empty<object>(), callerMemberName);

    /// <summary>
    /// As with the other levels, a single string value is taken as the template value because of
    /// the priority.
    /// </summary>
    [OverloadResolutionPriority(1)]
    public static void Error<T>(this IAppLogger logger, string format, T propertyValue, [CallerMemberName] string callerMemberName = "") =>
        logger.Error(format, new object[] { propertyValue }, callerMemberName);

    /// <summary>
    /// The message defaults to empty, so Error(ex) logs only the exception with the caller name.
    /// </summary>
    public static void Error(this IAppLogger logger, Exception exception, string message = "", [CallerMemberName] string callerMemberName = "") =>
        logger.Error(exception, message, Array.Empty<object>(), callerMemberName);

    /// <summary>
    /// Without priority 1, Error(ex, "Failed {Path}", path) with a string path would match the
    /// overload above and take path as the caller name.
    /// </summary>
    [OverloadResolutionPriority(1)]
    public static void Error<T>(this IAppLogger logger, Exception exception, string format, T propertyValue, [CallerMemberName] string callerMemberName = "") =>
        logger.Error(exception, format, new object[] { propertyValue }, callerMemberName);

    /// <summary>
    /// Fatal is offered only with an exception; like Error's, its message defaults to empty.
    /// </summary>
    public static void Fatal(this IAppLogger logger, Exception exception, string message = "", [CallerMemberName] string callerMemberName = "") =>
        logger.Fatal(exception, message, Array.Empty<object>(), callerMemberName);

    /// <summary>
    /// The caller name goes in twice: as the {Operation} value and as the caller argument. A call
    /// from Save with no message fills {Operation} with "Save" and {Details} with an empty string.
    /// </summary>
    public static void LogOperationStarted(this IAppLogger logger, string? message = null, [CallerMemberName] string caller = "") =>
        logger.Debug("Operation {Operation} started. {Details}", new object[] { caller, message ?? string.Empty }, caller);

    /// <summary>
    /// Same shape as the started entry; all of these operation entries are Debug except the failure
    /// ones.
    /// </summary>
    public static void LogOperationEnded(this IAppLogger logger, string? message = null, [CallerMemberName] string caller = "") =>
        logger.Debug("Operation {Operation} ended. {Details}", new object[] { caller, message ?? string.Empty }, caller);

    public static void LogOperationSucceeded(this IAppLogger logger, string? message = null, [CallerMemberName] string caller = "") =>
        logger.Debug("Operation {Operation} succeeded. {Details}", new object[] { caller, message ?? string.Empty }, caller);

    /// <summary>
    /// Failure entries go to Error, and a null message gives an empty {Details}.
    /// </summary>
    public static void LogOperationFailed(this IAppLogger logger, string? message = null, [CallerMemberName] string caller = "") =>
        logger.Error("Operation {Operation} failed. {Details}", new object[] { caller, message ?? string.Empty }, caller);

    /// <summary>
    /// This exception form has no {Details} value, so its template holds only {Operation}.
    /// </summary>
    public static void LogOperationFailed(this IAppLogger logger, Exception exception, [CallerMemberName] string caller = "") =>
        logger.Error(exception, "Operation {Operation} failed.", new object[] { caller }, caller);

    /// <summary>
    /// commandName fills {Details}, the same slot the other helpers give their message.
    /// </summary>
    public static void LogOperationCancelled(this IAppLogger logger, string? commandName = null, [CallerMemberName] string caller = "") =>
        logger.Debug("Operation {Operation} cancelled. {Details}", new object[] { caller, commandName ?? string.Empty }, caller);

    /// <summary>
    /// {Condition} is the calling member's name and {Status} the bool; a call from IsReady with
    /// false logs IsReady and false.
    /// </summary>
    public static void LogConditionStatus(this IAppLogger logger, bool status, [CallerMemberName] string caller = "") =>
        logger.Debug("Condition {Condition} is {Status}.", new object[] { caller, status }, caller);

    /// <summary>
    /// The values are copied into the array in argument order.
    /// </summary>
    [OverloadResolutionPriority(1)]
    public static void Debug<T0, T1>(this IAppLogger logger, string format, T0 propertyValue0, T1 propertyValue1, [CallerMemberName] string callerMemberName = "") =>
        logger.Debug(format, new object[] { propertyValue0, propertyValue1 }, callerMemberName);

    [OverloadResolutionPriority(1)]
    public static void Debug<T0, T1, T2>(this IAppLogger logger, string format, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName] string callerMemberName = "") =>
        logger.Debug(format, new object[] { propertyValue0, propertyValue1, propertyValue2 }, callerMemberName);

    [OverloadResolutionPriority(1)]
    public static void Debug<T0, T1, T2, T3>(this IAppLogger logger, string format, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, T3 propertyValue3, [CallerMemberName] string callerMemberName = "") =>
        logger.Debug(format, new object[] { propertyValue0, propertyValue1, propertyValue2, propertyValue3 }, callerMemberName);

    [OverloadResolutionPriority(1)]
    public static void Debug<T0, T1, T2, T3, T4, T5, T6>(this IAppLogger logger, string format, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, T3 propertyValue3, T4 propertyValue4, T5 propertyValue5, T6 propertyValue6, [CallerMemberName] string callerMemberName = "") =>
        logger.Debug(format, new object[] { propertyValue0, propertyValue1, propertyValue2, propertyValue3, propertyValue4, propertyValue5, propertyValue6 }, callerMemberName);

    /// <summary>
    /// Information offers one, two, three and six values, but no overload here takes four or five.
    /// </summary>
    [OverloadResolutionPriority(1)]
    public static void Information<T0, T1, T2, T3, T4, T5>(this IAppLogger logger, string format, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, T3 propertyValue3, T4 propertyValue4, T5 propertyValue5, [CallerMemberName] string callerMemberName = "") =>
        logger.Information(format, new object[] { propertyValue0, propertyValue1, propertyValue2, propertyValue3, propertyValue4, propertyValue5 }, callerMemberName);

    [OverloadResolutionPriority(1)]
    public static void Information<T0, T1>(this IAppLogger logger, string format, T0 propertyValue0, T1 propertyValue1, [CallerMemberName] string callerMemberName = "") =>
        logger.Information(format, new object[] { propertyValue0, propertyValue1 }, callerMemberName);

    [OverloadResolutionPriority(1)]
    public static void Information<T0, T1, T2>(this IAppLogger logger, string format, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName] string callerMemberName = "") =>
        logger.Information(format, new object[] { propertyValue0, propertyValue1, propertyValue2 }, callerMemberName);

    [OverloadResolutionPriority(1)]
    public static void Warning<T0, T1>(this IAppLogger logger, string format, T0 propertyValue0, T1 propertyValue1, [CallerMemberName] string callerMemberName = "") =>
        logger.Warning(format, new object[] { propertyValue0, propertyValue1 }, callerMemberName);

    [OverloadResolutionPriority(1)]
    public static void Warning<T0, T1, T2>(this IAppLogger logger, string format, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName] string callerMemberName = "") =>
        logger.Warning(format, new object[] { propertyValue0, propertyValue1, propertyValue2 }, callerMemberName);

    [OverloadResolutionPriority(1)]
    public static void Error<T0, T1>(this IAppLogger logger, string format, T0 propertyValue0, T1 propertyValue1, [CallerMemberName] string callerMemberName = "") =>
        logger.Error(format, new object[] { propertyValue0, propertyValue1 }, callerMemberName);

    [OverloadResolutionPriority(1)]
    public static void Error<T0, T1, T2>(this IAppLogger logger, string format, T0 propertyValue0, T1 propertyValue1, T2 propertyValue2, [CallerMemberName] string callerMemberName = "") =>
        logger.Error(format, new object[] { propertyValue0, propertyValue1, propertyValue2 }, callerMemberName);

    /// <summary>
    /// Message and exception together: the exception goes to Error with a filled {Details}, which
    /// is empty when the message is null, as in the other failure helpers.
    /// </summary>
    public static void LogOperationFailed(this IAppLogger logger, string? message, Exception exception, [CallerMemberName] string caller = "") =>
        logger.Error(exception, "Operation {Operation} failed. {Details}", new object[] { caller, message ?? string.Empty }, caller);
}

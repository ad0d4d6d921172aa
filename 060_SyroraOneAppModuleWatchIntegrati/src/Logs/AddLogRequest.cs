using Syrora.OneApp.Lib.Diagnostics.Contracts.Enums;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Logs;

/// <summary>
/// Request containing data from a <see cref="AddLogIntent"/> needed by the <see cref="AddLogIntentHandler"/>.
/// </summary>
/// <param name="Message">Message extracted from the intent.</param>
/// <param name="Level">Log level extracted from the intent.</param>
public sealed record AddLogRequest(string Message, LogLevel Level) : RequestData;

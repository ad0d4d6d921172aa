/*
 * Carries the message and a converted exception of an ErrorInformation for usage-logging events.
 * ExceptionContent.Create runs only when an exception is present; otherwise Exception stays null.
 */
using Syrora.MpConfig;
using ExceptionContent = Galmeria.Phoenix.ApplicationService.UsageLoggingService.ExceptionContent;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.Application.Bootstrapper;

[DataDictionary(Type = DataInterfaceType.Data, DataSensitivity = Sensitivity.Normal, Service = ServiceName.Godzilla)]
public class UsageLoggingErrorInformation
{
    [DataDictionary(ValidFrom = "22.1")]
    public string? ErrorMessage { get; set; }

    [DataDictionary(ValidFrom = "22.1")]
    public ExceptionContent? Exception { get; set; }

    public UsageLoggingErrorInformation(ErrorInformation errorInformation)
    {
        ErrorMessage = errorInformation.ErrorMessage;
        Exception = errorInformation.Exception is not null ? ExceptionContent.Create(errorInformation.Exception) : null;
    }
}

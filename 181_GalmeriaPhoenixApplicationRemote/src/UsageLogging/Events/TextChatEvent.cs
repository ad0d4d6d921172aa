/*
 * Usage-logging event for a chat text message that records only its direction as a string and its
 * length as a character count; the message text itself is never passed in or stored.
 */
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

[DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Normal, Service = "Godzilla")]
[AutoListedUsageLoggingEvent]
public class TextChatEvent : UsageLoggingEventBase
{
    public TextChatEvent(TextMessageDirection messageDirection, int numCharacters)
    {
        MessageDirection = messageDirection.ToString();
        // The count is stored as given, with no range check, so zero or a negative number is
        // logged unchanged.
        NumCharacters = numCharacters;
    }

    [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
    public string MessageDirection { get; }

    [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
    public int NumCharacters { get; }

    [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
    public override Version EventVersion => new(1, 0, 0, 0);
}

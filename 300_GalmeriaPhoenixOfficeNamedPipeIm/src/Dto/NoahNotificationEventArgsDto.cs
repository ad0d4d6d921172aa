/*
 * Settable carrier for a notification: its type, action, session, module and manufacturer ids, and
 * an optional callback request string.
 */
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public sealed class NoahNotificationEventArgsDto
{
    public NoahNotificationType NotificationType { get; set; }
    public int ActionId { get; set; }
    public int SessionId { get; set; }
    public int ModuleId { get; set; }
    public int ManufacturerId { get; set; }
    public string? ICallbackHandlerRequest { get; set; }
}

/*
 * Immutable payload raised through IModuleApi.EventReceived; the constructor copies each argument
 * into a get-only property.
 */
namespace Galmeria.Phoenix.ModuleApi
{
    public class NoahNotificationEventArgs
    {
        public NoahNotificationEventArgs(NoahNotificationType notificationType, int actionId, int sessionId, int moduleId, int manufacturerId, string callbackHandlerRequest)
        {
            NotificationType = notificationType;
            ActionId = actionId;
            SessionId = sessionId;
            ModuleId = moduleId;
            ManufacturerId = manufacturerId;
            ICallbackHandlerRequest = callbackHandlerRequest;
        }

        /// <summary>
        /// Aliases such as ActionSaved equal ActionUpdated, so a switch on this value cannot list
        /// both as case labels.
        /// </summary>
        public NoahNotificationType NotificationType { get; }
        public int ActionId { get; }
        public int SessionId { get; }
        public int ModuleId { get; }
        public int ManufacturerId { get; }
        public string ICallbackHandlerRequest { get; }
    }
}

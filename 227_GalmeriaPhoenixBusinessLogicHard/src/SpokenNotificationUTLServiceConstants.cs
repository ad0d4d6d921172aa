/*
 * Names used to talk to the spoken notification and action command services, plus the keys for the
 * setting types they exchange. Command names are built as "service.operation", so
 * GetLanguageSelection becomes "spoken_notification.get_language_selection".
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public static class SpokenNotificationUTLServiceConstants
    {
        public static readonly string SpokenNotificationService = "spoken_notification";
        public static readonly string ActionCommandServiceName = "action_commands";
        public static readonly string GetLanguageSelection = $"{SpokenNotificationService}.get_language_selection";
        public static readonly string SetLanguageSelection = $"{SpokenNotificationService}.set_language_selection";

        public static readonly string GetConfiguration = $"{SpokenNotificationService}.get_configuration";
        public static readonly string SetConfiguration = $"{SpokenNotificationService}.set_configuration";
        public static readonly string LanguageType = "language";
        public static readonly string LevelType = "level";
        public static readonly string NotificationType = "notification";
        public static readonly string SpokenEnabledType = "spoken_enabled";
        /// <summary>
        /// Unlike the other commands, the demo command is addressed to the action command service
        /// rather than the spoken notification service.
        /// </summary>
        public static readonly string StartDemo = $"{ActionCommandServiceName}.demo_spoken_notifications";
    }
}

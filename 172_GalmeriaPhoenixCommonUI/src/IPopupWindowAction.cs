using System;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Defines required methods to manage the <see cref="PopupWindow"/>,
    /// as it is shown by the application.
    /// </summary>
    internal interface IPopupWindowAction
    {
        /// <summary>
        /// Optionally closes existing notifications before opening a new one.
        /// </summary>
        /// <param name="e">Used to determin whether to close existing notifications.</param>
        void OptionallyCloseExistingNotificationsBeforeOpeningNewOne(BeforeNewViewActivatedEvent e);

        /// <summary>
        /// Shows a notification inside a popup window.
        /// </summary>
        /// <param name="phoenixNotification">Notification to show.</param>
        /// <param name="callback">A callback that marks a later time of the action.</param>
        void Show(IPhoenixNotification phoenixNotification, Action callback);

        /// <summary>
        /// Cleanup any open windows when the application is shutting down
        /// </summary>
        void CleanupOnApplicationShutdown();
    }
}

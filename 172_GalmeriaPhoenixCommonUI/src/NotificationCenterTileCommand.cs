using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Class that stores all notifications in the main command list and displays the number of notifications
    /// </summary>
    public class NotificationCenterTileCommand : TileCommand
    {
        private bool isAnyNotificationAvailable;

        // The form the notification center creates it in; the availability follows the notifications
        public NotificationCenterTileCommand(System.Windows.Input.ICommand command, System.Lazy<IEventAggregator> eventAggregator) : base(command, eventAggregator)
        {
            Subcommands.CollectionChanged += SubCommandsCollectionChanged;
        }

        /// <summary>
        /// Gets a value indicating whether any notification is avilable. <c>true</c> if any notification
        /// is available, <c>false</c> otherwise.
        /// </summary>
        public bool IsAnyNotificationAvailable
        {
            get { return isAnyNotificationAvailable; }
            private set 
            {
                isAnyNotificationAvailable = value;
                RaisePropertyChanged(propertyName: "IsAnyNotificationAvailable");
            }
        }

        /// <summary>
        /// Gets all notifications in command center.
        /// </summary>
        public IEnumerable<NotificationTileCommand> Notifications => Subcommands.Cast<NotificationTileCommand>();

        /// <summary>
        /// Adds a new notification to notification center command list if the given notification is not
        /// <c>null</c>. If the notification given is <c>null</c>, nothing happens.
        /// </summary>
        /// <param name="notification">The notification command object to add to notification center.</param>
        public void AddNotification(NotificationTileCommand notification)
        {
            if (notification == null) return;
            // The newest notification is inserted at index 0, so the list runs newest first.
            Subcommands.Insert(0, notification);
        }

        /// <summary>
        /// Removes the specified notification from the notification list in notification center. Note that
        /// if the given notification is not in the list, nothing happens.
        /// </summary>
        /// <param name="notification">The notification command object to remove from the notification center.</param>
        public void RemoveNotification(NotificationTileCommand notification)
        {
            if (notification == null) return;
            Subcommands.Remove(notification);
        }

        /// <summary>
        /// Gets or sets the value indicating whether notification center is visible.
        /// </summary>
        public bool Visible
        {
            get => IsChecked;
            set => IsChecked = value;
        }

        /// <summary>
        /// IsAnyNotificationAvailable is updated only when this handler runs for a change to
        /// Subcommands.
        /// </summary>
        private void SubCommandsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsAnyNotificationAvailable = Subcommands.Count > 0;
        }
    }
}

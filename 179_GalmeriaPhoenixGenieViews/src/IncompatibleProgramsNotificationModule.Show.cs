using System.Windows.Threading;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;

namespace Galmeria.Phoenix.GenieViews
{
    public partial class IncompatibleProgramsNotificationModule
    {
        private const string ProgramManagerStateId = "ProgramManager";
        private const string StringPrefix = "String.IncompatiblePrograms.Notification.";

        // The notice of resolved incompatible programs (both sides); its command opens the program manager, where the
        // replacement program is applied. Pushed through the dispatcher as CloseNotification removes it.
        private void ShowNotification()
        {
            var navigateToProgramManager = this.navigateToStateCommandWrapperFactory(ProgramManagerStateId, () => { });
            var command = new UICommand(navigateToProgramManager.Execute) { Id = ProgramManagerStateId, LabelKey = StringPrefix + "Navigate" };
            var notification = new NotificationRequest(NotificationId, StringPrefix + "Header", StringPrefix + "Description",
                new Sideable<bool> { Left = true, Right = true }, command);
            this.BeginInvoke(() => this.notificationCenter.Value.PushNotification(notification), DispatcherPriority.Normal);
        }
    }
}

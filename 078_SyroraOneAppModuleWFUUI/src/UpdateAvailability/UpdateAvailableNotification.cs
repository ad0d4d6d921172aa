/*
 * Shows the update-available notification: the title is a fixed translated string, and the subtext
 * comes from the core model.
 */
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.Notifications;

namespace Syrora.OneApp.Module.WFU.UI.UpdateAvailability;

public class UpdateAvailableNotification : Syrora.OneApp.Lib.UI.Notifications.Notification<Syrora.OneApp.Module.WFU.Core.UpdateAvailability.Notifications.UpdateAvailableNotificationModel>
{
    public override string SubText
    {
        get
        {
            UpdateAvailableNotificationModel? model = base.Model;
            // A missing model or a null application name both give an empty string, so SubText
            // never returns null.
            if (model == null)
            {
                return string.Empty;
            }
            return model.ApplicationFullName ?? string.Empty;
        }
    }

    /// <summary>
    /// The title does not read the model, so it is the same for every notification.
    /// </summary>
    public override string Title => Syrora.OneApp.Lib.UI.Translations.Strings.WFU_Notification_Title;
}

/*
 * Identifies the invitation-to-hearing-fitness notification through its fixed Guid and supplies
 * the matching log point type.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications;

public class InvitationToHearingFitnessNotificationModel : INotificationModel
{
    public Guid NotificationId => HearingFitnessNotificationId.InvitationToHFId;
    public string? LogPointNotificationIdentifier => NotificationLoggingTypes.InvitationToHearingFitness;
}

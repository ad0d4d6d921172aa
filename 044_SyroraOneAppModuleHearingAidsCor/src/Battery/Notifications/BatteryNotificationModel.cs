/*
 * Describes a battery notification for one hearing-aid side, with a fixed notification id for each
 * side.
 */
using System;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;
public sealed record BatteryNotificationModel(Side? Side, BatteryNotificationTypeForMessage? BatteryNotificationTypeForMessage, BatteryType? BatteryType) : INotificationModel
{
    /// <summary>
    /// These ids are constants rather than generated per instance, so every notification for a
    /// given side carries the same id.
    /// </summary>
    public static readonly Guid LeftHiBatteryNotificationId = Guid.Parse("24344F73-5EFB-43A3-A745-A8B6ABF1B3EA");
    public static readonly Guid RightHiBatteryNotificationId = Guid.Parse("F28E7896-B373-4D58-B664-BBF06F704A6C");

    /// <summary>
    /// A null side, or any value other than Left or Right, maps to Guid.Empty.
    /// </summary>
    public Guid NotificationId => Side switch
    {
        Lib.InternalFramework.Side.Left => LeftHiBatteryNotificationId,
        Lib.InternalFramework.Side.Right => RightHiBatteryNotificationId,
        _ => Guid.Empty,
    };
    public string LogPointNotificationIdentifier => NotificationLoggingTypes.BatteryNotification;
}

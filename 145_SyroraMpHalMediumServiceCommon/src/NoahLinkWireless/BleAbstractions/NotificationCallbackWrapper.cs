/*
 * Callback invoked with the arguments of one BLE notification.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public delegate void NotificationCallbackWrapper(NotificationEventArgsWrapper notificationEventArgs);

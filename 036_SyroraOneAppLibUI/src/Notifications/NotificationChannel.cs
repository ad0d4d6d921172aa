/*
 * Identifier and display name of an Android notification channel.
 */
namespace Syrora.OneApp.Lib.UI.Notifications;

public sealed record NotificationChannel(string ChannelId, string ChannelName);

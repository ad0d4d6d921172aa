namespace Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;

/// <summary>
/// The message service's message type, kept as the number the service sends (no type is told apart here).
/// </summary>
public enum MarketingCommunicationType
{
}

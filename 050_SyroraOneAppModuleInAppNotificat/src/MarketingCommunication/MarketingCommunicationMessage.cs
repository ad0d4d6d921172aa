using System;

namespace Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;

/// <summary>
/// One marketing message as the app shows it.
/// </summary>
public sealed record MarketingCommunicationMessage(
    Guid Id,
    string Title,
    string? Subtitle,
    string Content,
    string? Link,
    string? LinkLabel,
    DateTime BroadcastDate,
    DateTime Expiration);

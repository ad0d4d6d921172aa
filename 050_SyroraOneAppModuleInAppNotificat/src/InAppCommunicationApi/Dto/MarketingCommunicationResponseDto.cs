/*
 * Holds one message node returned by the in-app communication service and is filled by
 * System.Text.Json. JsonPropertyName maps the service's field names onto the properties, renaming
 * several, such as header to Title, contentDescription to Subtitle and expiryTimeUtc to
 * Expiration.
 */
using System;
using System.Text.Json.Serialization;
using Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;

namespace Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.Dto;

/// <summary>
/// Represent a In-App communication node.
/// </summary>
public class MarketingCommunicationResponseDto
{
    [JsonPropertyName("id")]
    public Guid Id { get; set; }

    [JsonPropertyName("type")]
    public MarketingCommunicationType Type { get; set; }

    /// <summary>
    /// Title and Content start as null! only to satisfy nullable analysis. If the payload lacks the
    /// field, they stay null despite the non-nullable type.
    /// </summary>
    [JsonPropertyName("header")]
    public string Title { get; set; } = null!;

    [JsonPropertyName("contentDescription")]
    public string? Subtitle { get; set; }

    [JsonPropertyName("content")]
    public string Content { get; set; } = null!;

    [JsonPropertyName("link")]
    public string? Link { get; set; }

    [JsonPropertyName("linkLabel")]
    public string? LinkLabel { get; set; }

    [JsonPropertyName("expiryTimeUtc")]
    public DateTime Expiration { get; set; }

    [JsonPropertyName("lastModifiedAtUtc")]
    public DateTime LastModified { get; set; }

    [JsonPropertyName("broadcastDateUtc")]
    public DateTime BroadcastDate { get; set; }
}

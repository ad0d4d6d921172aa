/*
 * Root object for the app's capability JSON. It binds snake_case sections to the link, email,
 * troubleshooting and support DTOs, and adds feature flags, a store link and an action-type
 * blacklist. System.Text.Json leaves any section missing from the JSON as null.
 */
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Configuration;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public sealed class OneAppCapabilityDto
{
    [JsonPropertyName("external_links")]
    public ExternalLinksDto ExternalLinks { get; set; }

    [JsonPropertyName("consumer_emails")]
    public ConsumerEmailsDto ConsumerEmails { get; set; }

    /// <summary>
    /// Keyed by flag name; callers have to handle names that are not present.
    /// </summary>
    [JsonPropertyName("feature_flags")]
    public Dictionary<string, bool> FeatureFlags { get; set; }

    /// <summary>
    /// A single string here, unlike the uint-keyed map in StoreLinksDto, which binds to the same
    /// JSON name.
    /// </summary>
    [JsonPropertyName("store_link")]
    public string StoreLink { get; set; }

    [JsonPropertyName("connection_troubleshooting")]
    public ConnectionTroubleshootingDto ConnectionTroubleshooting { get; set; }

    [JsonPropertyName("troubleshooting")] public TroubleshootingDto Troubleshooting { get; set; }

    [JsonPropertyName("help_and_support_links")]
    public HelpAndSupportLinksDto HelpAndSupportLinks { get; set; }

    [JsonPropertyName("performance_action_type_blacklist")]
    public string[] PerformanceActionTypeBlacklist { get; set; }
}

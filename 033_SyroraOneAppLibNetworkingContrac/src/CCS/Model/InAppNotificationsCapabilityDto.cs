/*
 * Binds the in-app notification service settings, an API key and a notification API URL, from
 * snake_case JSON keys.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model
{
    /// <summary>
    /// InAppNotifications capability model.
    /// </summary>
    public sealed class InAppNotificationsCapabilityDto
    {
        [JsonPropertyName("api_key")]
        public string ApiKey { get; set; }

        [JsonPropertyName("notification_api_url")]
        public string NotificationApiUrl { get; set; }
    }
}

/*
 * Binds the consumer_emails JSON section to a string-keyed map of email addresses and a nested
 * object whose only field is a public encryption key string.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Configuration;

public sealed class ConsumerEmailsDto
{
    [JsonPropertyName("email_address")]
    public Dictionary<string, string> EmailAddress { get; set; }

    [JsonPropertyName("encryption_public_key")]
    public EncryptionPublicKeyDto EncryptionPublicKey { get; set; }
}

public sealed class EncryptionPublicKeyDto
{
    [JsonPropertyName("key")]
    public string Key { get; set; }
}

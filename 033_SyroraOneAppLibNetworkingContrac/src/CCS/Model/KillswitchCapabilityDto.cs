/*
 * Binds the killswitch JSON to a deactivation flag and an optional redirect URL, and gives the
 * class value equality over both fields so that two separately parsed copies compare equal.
 */
using System;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public sealed class KillswitchCapabilityDto
{
    [JsonPropertyName("application_deactivated")]
    public bool ApplicationDeactivated { get; set; }

    [JsonPropertyName("redirect_url")]
    public string? RedirectUrl { get; set; }

    /// <summary>
    /// Private typed overload; string == compares RedirectUrl by value, and two null URLs count as
    /// equal.
    /// </summary>
    private bool Equals(KillswitchCapabilityDto other)
    {
        return ApplicationDeactivated == other.ApplicationDeactivated && RedirectUrl == other.RedirectUrl;
    }

    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        if (obj.GetType() != GetType())
            return false;

        return Equals((KillswitchCapabilityDto)obj);
    }

    /// <summary>
    /// Combines the same two fields that Equals compares, so equal instances always produce the
    /// same hash.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(ApplicationDeactivated, RedirectUrl);
    }
}

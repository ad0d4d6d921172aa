/*
 * Immutable set of nine string identifiers describing a capability request. The attributes give it
 * snake_case JSON names, and it is compared by value over all nine fields. Two separately built
 * requests with identical fields are equal and hash alike. CapabilityClient serializes this object
 * to form its cache key, so the property names and values determine which cache entry a request
 * maps to.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration;

public sealed class CapabilityRequestDto : IEquatable<CapabilityRequestDto>
{
      /// <summary>
      /// Parameter order differs from property order: buildId comes before brand here. The brand
      /// argument is stored as BrandId, so positional callers must follow this parameter list.
      /// </summary>
      public CapabilityRequestDto(
          string applicationId,
          string applicationVersion,
          string buildId,
          string brand,
          string module,
          string configurationId,
          string system,
          string localization,
          string userCountry)
      {
            ApplicationId = applicationId;
            ApplicationVersion = applicationVersion;
            BrandId = brand;
            BuildId = buildId;
            Module = module;
            System = system;
            ConfigurationId = configurationId;
            Localization = localization;
            UserCountry = userCountry;
      }

      [JsonPropertyName("application_id")]
      public string ApplicationId { get; }

      [JsonPropertyName("application_version")]
      public string ApplicationVersion { get; }

      [JsonPropertyName("brand_id")]
      public string BrandId { get; }

      [JsonPropertyName("build_id")]
      public string BuildId { get; }

      [JsonPropertyName("module")]
      public string Module { get; }

      [JsonPropertyName("system")]
      public string System { get; }

      [JsonPropertyName("configuration_id")]
      public string ConfigurationId { get; }

      [JsonPropertyName("localization")]
      public string Localization { get; }

      [JsonPropertyName("user_country")]
      public string UserCountry { get; }
      public override int GetHashCode()
      {
            // Hashes the same nine fields Equals compares, so equal instances always produce equal
            // hashes; null strings are accepted by HashCode.Add.
            var hash = new HashCode();

            hash.Add(ApplicationId);
            hash.Add(ApplicationVersion);
            hash.Add(BrandId);
            hash.Add(BuildId);
            hash.Add(Module);
            hash.Add(System);
            hash.Add(ConfigurationId);
            hash.Add(Localization);
            hash.Add(UserCountry);

            return hash.ToHashCode();
      }

      public bool Equals(CapabilityRequestDto? other)
      {
            if (other is null)
            {
                  return false;
            }

            if (ReferenceEquals(this, other))
            {
                  return true;
            }

            // String == is ordinal and case-sensitive, so "DE" and "de" in UserCountry make two
            // requests unequal.
            return ApplicationId == other.ApplicationId &&
                   ApplicationVersion == other.ApplicationVersion &&
                   BrandId == other.BrandId &&
                   BuildId == other.BuildId &&
                   Module == other.Module &&
                   System == other.System &&
                   ConfigurationId == other.ConfigurationId &&
                   Localization == other.Localization &&
                   UserCountry == other.UserCountry;
      }

      public override bool Equals(object? obj)
      {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;

            // The class is sealed, so this exact-type check only rejects objects of other types
            // before the cast.
            return obj.GetType() == GetType() &&
                   Equals((CapabilityRequestDto)obj);
      }

      public static bool operator ==(CapabilityRequestDto? left, CapabilityRequestDto? right)
      {
            // This resolves to the static object.Equals: both null gives true, one null gives
            // false, otherwise the overridden Equals(object) decides.
            return Equals(left, right);
      }

      public static bool operator !=(CapabilityRequestDto? left, CapabilityRequestDto? right)
      {
            return !Equals(left, right);
      }
}

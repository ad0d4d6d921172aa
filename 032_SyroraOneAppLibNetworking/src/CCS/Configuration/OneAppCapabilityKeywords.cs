/*
 * Holds the literal code string treated as the consumer happiness fallback.
 */
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Caching;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration;

public static class OneAppCapabilityKeywords
{
    public const string ConsumerHappinessFallbackCode = "fallback";
}

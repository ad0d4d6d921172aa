/*
 * Configures the identity capability. Its requests come from the sign-in request factory, so they
 * carry the device's country instead of the user country. Name and version are read from app
 * configuration once, at construction. Time-to-live is TimeSpan.MaxValue, and the refresh interval
 * and default value are left to the interface.
 */
using System;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;

internal sealed class IdentityCapabilityConfigurationProvider : ICapabilityConfigurationProvider<IdentityCapabilityDto>
{
    public IdentityCapabilityConfigurationProvider(
        IAppConfiguration appConfiguration,
        ISignInRequestFactory signInRequestFactory)
    {
        RequestFactory = signInRequestFactory;
        Name = appConfiguration.IdentityCapabilityName;
        Version = appConfiguration.IdentityCapabilityVersion;
    }

    public string Name { get; }

    public Version Version { get; }

    public TimeSpan CacheTimeToLive { get; } = TimeSpan.MaxValue;

    public ICcsRequestFactory RequestFactory { get; }
}

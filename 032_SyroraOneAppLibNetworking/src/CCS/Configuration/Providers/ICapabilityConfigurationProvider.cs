/*
 * Describes a capability for CCS downloads: its name, version, cache timings (refresh defaults to
 * 16 hours), an optional default value that defaults to null, and its request factory.
 */
using System;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;

public interface
    ICapabilityConfigurationProvider<out TCapabilityDto> where TCapabilityDto : class
{
    string Name { get; }

    Version Version { get; }

    TimeSpan CacheTimeToLive { get; }

    TimeSpan CacheTimeToRefresh => TimeSpan.FromHours(16);

    TCapabilityDto? DefaultValue => null;
    
    internal ICcsRequestFactory RequestFactory { get; }
}

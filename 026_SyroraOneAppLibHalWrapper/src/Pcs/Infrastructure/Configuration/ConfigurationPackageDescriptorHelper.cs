/*
 * Parses a semicolon-separated list of key=value pairs into a ConfigurationPackageDescriptor,
 * reading the release package version and the generic model number. Keys are matched
 * case-insensitively. A missing or unparsable value makes Parse return null, and no end entry is
 * logged.
 */
using System;

using System.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure.Configuration;

internal sealed class ConfigurationPackageDescriptorHelper : IConfigurationPackageDescriptorHelper
{
    private const string ReleasePackageVersionKey = "RELEASEPACKAGEVERSION";
    private const string GenericModelKey = "GENERICMODEL";
    private readonly IAppLogger<ConfigurationPackageDescriptorHelper> _logger;
    
    public ConfigurationPackageDescriptorHelper(IAppLogger<ConfigurationPackageDescriptorHelper> logger)
    {
        _logger = logger;
    }
    
    public ConfigurationPackageDescriptor Parse(string input)
    {
        _logger.LogOperationStarted($"input={input}");
        // For "releasePackageVersion=1.2.3; GenericModel=42" this yields the keys
        // RELEASEPACKAGEVERSION and GENERICMODEL. A part with no '=' or with more than one '=' is
        // dropped. Two parts with the same upper-cased key make ToDictionary throw.
        var data = input.Split(';', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split('='))
            .Where(p => p.Length == 2)
            .ToDictionary(p => p[0].Trim().ToUpperInvariant(), p => p[1].Trim());

        if (!data.TryGetValue(ReleasePackageVersionKey, out var packageVersionStr))
        {
            return null;
        }
        if (!Version.TryParse(packageVersionStr, out var packageVersion))
        {
            return null;
        }
        if (!data.TryGetValue(GenericModelKey, out var genericModelUidStr))
        {
            return null;
        }
        if (!uint.TryParse(genericModelUidStr, out var genericModelUid))
        {
            return null;
        }

        ConfigurationPackageDescriptor output = new ConfigurationPackageDescriptor(genericModelUid, packageVersion);
        _logger.LogOperationEnded($"output={output}");
        
        return output;
    }
}

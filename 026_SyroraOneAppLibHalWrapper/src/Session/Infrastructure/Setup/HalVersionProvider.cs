/*
 * Reports two version strings taken from the executing assembly's metadata. It returns an empty
 * string when the referenced assembly or the attribute is missing.
 */
using System.Reflection;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Setup;

internal sealed class HalVersionProvider : IHalVersionProvider
{
    private const string HalAssemblyName = "syrora.mphal";

    public string GetHalVersion() => GetVersionOfAssembly(HalAssemblyName);

    public string GetHiConfigurationVersion()
    {
        var versionAttribute = Assembly.GetExecutingAssembly().GetCustomAttribute<HiConfigurationVersionAttribute>();
        return versionAttribute?.Value ?? string.Empty;
    }

    /// <summary>
    /// Matching is by substring and ignores case, so the first reference whose name contains the
    /// text counts. For example, a name ending in ".MpHal.Core" would match too.
    /// </summary>
    private static string GetVersionOfAssembly(string name) =>
        Assembly.GetExecutingAssembly()
            .GetReferencedAssemblies()
            .Find(assembly => assembly.Name != null
                              && assembly.Name.Contains(name, StringComparison.InvariantCultureIgnoreCase))?
            .Version?.ToString() ?? string.Empty;
}

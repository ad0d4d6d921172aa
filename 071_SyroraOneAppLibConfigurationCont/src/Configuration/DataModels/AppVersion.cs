/*
 * Immutable four-part application version that converts to System.Version and renders text from a
 * format string filled by selector functions.
 */
namespace Syrora.OneApp.Lib.Configuration.Contracts.Configuration.DataModels;

public sealed class AppVersion
{
    public AppVersion(int major, int minor, int patch, int buildId)
    {
        Major = major;
        Minor = minor;
        Patch = patch;
        BuildId = buildId;
    }

    public int Major { get; }
    public int Minor { get; }
    public int Patch { get; }
    public int BuildId { get; }

    public Version ToVersion()
    {
        // System.Version throws ArgumentOutOfRangeException if any part is negative.
        return new Version(Major, Minor, Patch, BuildId);
    }

    public override string ToString()
    {
        // Omits BuildId: 2.5.1 build 340 prints as 2.5.1.
        return ToString("{0}.{1}.{2}", x => x.Major, x => x.Minor, x => x.Patch);
    }

    public string ToString(string format, params Func<AppVersion, object>[] args)
    {
        return string.Format(format, args.Select(x => x(this)).ToArray());
    }
}

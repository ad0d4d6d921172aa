/*
 * Formats an AppVersion or a System.Version as "[major,minor,patch,build]", keeping only the
 * remainder modulo 1000 of the last two parts.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration.DataModels;

namespace Syrora.OneApp.Module.WFU.Core.Networking.Request;

public static class VersionExtensions
{
    public static string ToHattoriString(this AppVersion version) =>
        FormatHattoriString(version.Major, version.Minor, version.Patch, version.BuildId);

    public static string ToHattoriString(this Version version) =>
        FormatHattoriString(version.Major, version.Minor, version.Build, version.Revision);

    private static string FormatHattoriString(int major, int minor, int patch, int build) =>
        $"[{major},{minor},{patch.TrimToHattoriNumber()},{build.TrimToHattoriNumber()}]";

    /// <summary>
    /// For example, 12345 becomes 345. An unset System.Version Build or Revision is -1, and -1 %
    /// 1000 stays -1, so it prints as "-1".
    /// </summary>
    private static int TrimToHattoriNumber(this int value) => value % 1000;
}

/*
 * Holds the update availability data for each side. It derives the release notes and target
 * version from the left side's data, or from the right side's when the left is absent.
 */
using System;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

namespace Syrora.OneApp.Module.WFU.Core.Navigation.Context;

public class AvailabilityContent(
    UpdateAvailableNetworkData? leftUpdateAvailableNetworkData,
    UpdateAvailableNetworkData? rightUpdateAvailableNetworkData)
{
    public UpdateAvailableNetworkData? LeftUpdateAvailableNetworkData { get; } = leftUpdateAvailableNetworkData;
    public UpdateAvailableNetworkData? RightUpdateAvailableNetworkData { get; } = rightUpdateAvailableNetworkData;
    public string? ReleaseNotes { get; } = ConvertReleaseNotes(leftUpdateAvailableNetworkData ?? rightUpdateAvailableNetworkData);
    /// <summary>
    /// Gives an empty string, not null, when neither side has data or the revision string is null.
    /// </summary>
    public string? UpdatedVersion { get; } = (leftUpdateAvailableNetworkData ?? rightUpdateAvailableNetworkData)?.FirmwarePackageData.SoftwareRevisionString ?? string.Empty;
    
    private static string? ConvertReleaseNotes(UpdateAvailableNetworkData? updateAvailableNetworkData)
    {
        var notes = updateAvailableNetworkData?.ReleaseNote ?? string.Empty;

        if (string.IsNullOrEmpty(notes))
        {
            return notes;
        }

        // Turns each literal "/n" pair into the platform line break, so "Fixes/nMore" becomes two
        // lines.
        return notes.Replace("/n", Environment.NewLine);
    }
}

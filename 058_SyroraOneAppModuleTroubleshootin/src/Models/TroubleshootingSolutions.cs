/*
 * Holds one issue's solution entries in ranked order and splits them for the issue page into a
 * first entry, a second entry and the remainder. The static For picks the ranked solution list for
 * an issue group and platform. The decorator factory wraps each solution in a command and builds
 * an instance from them. The order in each array is the display order, so moving an item changes
 * which steps the page numbers.
 */
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Module.Contracts.Troubleshooting;

namespace Syrora.OneApp.Module.Troubleshooting.Core.Models;

/// <summary>
/// The solutions of one issue, most likely first: the issue page shows the first two as numbered steps and the
/// rest under "other solutions".
/// </summary>
public sealed class TroubleshootingSolutions
{
    /// <summary>
    /// The list is stored as given, neither copied nor sorted; its order decides the split below.
    /// </summary>
    public TroubleshootingSolutions(IReadOnlyList<TroubleshootingSolutionDecorator> solutions)
    {
        All = solutions;
    }

    public IReadOnlyList<TroubleshootingSolutionDecorator> All { get; }

    /// <summary>
    /// Null when the list is empty, so the page must cope with an issue that has no entries.
    /// </summary>
    public TroubleshootingSolutionDecorator? MostLikelySolution => All.FirstOrDefault();

    /// <summary>
    /// Null for fewer than two entries. For example, the one-entry TvSoundTooLoud list leaves this
    /// null while the first entry is contact-HCP.
    /// </summary>
    public TroubleshootingSolutionDecorator? SecondMostLikelySolution => All.Skip(1).FirstOrDefault();

    /// <summary>
    /// Builds a new list on every read, and it is empty for two or fewer entries. For example, the
    /// seven general-connectivity entries leave five here.
    /// </summary>
    public IReadOnlyList<TroubleshootingSolutionDecorator> OtherSolutions => All.Skip(2).ToList();

    /// <summary>
    /// The solutions offered for each issue, most likely first. The pair-again solution is the platform's own.
    /// </summary>
    public static IReadOnlyList<TroubleshootingSolution> For(TroubleshootingSolutionsGroup group, bool isAndroid)
    {
        // Only the pair-again entry differs by platform. The flow opens the iOS variant as its own
        // screen and hands the Android one to the separate pair-again flow.
        var pairAgain = isAndroid
            ? TroubleshootingSolution.PairAgainYourHearingAids_Android
            : TroubleshootingSolution.PairAgainYourHearingAids_iOS;

        // Each call returns a new array. The discard arm serves
        // GeneralIncludeAllSolutionsForDebugging and any unlisted value. It holds every solution
        // the named arms use, plus unpair, clear-cache and try-without-hearing-aids.
        // ContactSupport appears in several lists but has no troubleshooting screen; the decorator
        // factory sends it to the consumer support module instead.
        return group switch
        {
            TroubleshootingSolutionsGroup.GeneralConnectivityIssues => new[]
            {
                TroubleshootingSolution.RestartYourHearingAids, TroubleshootingSolution.TurnBluetoothOffAndOn,
                TroubleshootingSolution.RestartTheApp, TroubleshootingSolution.RestartYourMobileDevice,
                TroubleshootingSolution.CheckForMobileDeviceUpdates, pairAgain, TroubleshootingSolution.ContactSupport
            },
            TroubleshootingSolutionsGroup.RepeatingStreamingBreaks => new[]
            {
                TroubleshootingSolution.Follow3Rules, TroubleshootingSolution.TurnOffWiFi,
                TroubleshootingSolution.TurnOffBluetoothInAllNearbyDevices,
                TroubleshootingSolution.TurnOffAllOtherBluetoothDevices, TroubleshootingSolution.RestartYourHearingAids,
                TroubleshootingSolution.RestartYourMobileDevice
            },
            TroubleshootingSolutionsGroup.OneHearingAidDisconnectedFromTheApp => new[]
            {
                TroubleshootingSolution.RestartYourHearingAids, TroubleshootingSolution.CheckTheBatteries,
                TroubleshootingSolution.ReconnectHearingAids, TroubleshootingSolution.Use1HearingAid,
                TroubleshootingSolution.ContactSupport
            },
            TroubleshootingSolutionsGroup.OneHearingAidNotStreaming => new[]
            {
                TroubleshootingSolution.RestartYourHearingAids, TroubleshootingSolution.Follow3Rules,
                TroubleshootingSolution.TurnBluetoothOffAndOn, TroubleshootingSolution.RemovePairingWithOtherDevices
            },
            TroubleshootingSolutionsGroup.PhoneInterruptsTV => new[]
            {
                TroubleshootingSolution.DisablePhoneSystemSounds, TroubleshootingSolution.PutSilentMode,
                TroubleshootingSolution.CloseApp
            },
            TroubleshootingSolutionsGroup.TvSoundsOffOn => new[]
            {
                TroubleshootingSolution.PutTvaCloserToHearingAids, TroubleshootingSolution.Follow3Rules,
                TroubleshootingSolution.PairTvaWithHearingAidsAgain, TroubleshootingSolution.TurnOffWiFi
            },
            TroubleshootingSolutionsGroup.AppSwitchingPrograms => new[]
            {
                TroubleshootingSolution.RemoveOtherBluetoothConnections, TroubleshootingSolution.CloseApp,
                TroubleshootingSolution.RestartTheApp
            },
            TroubleshootingSolutionsGroup.TvSoundTooLoud => new[] { TroubleshootingSolution.ContactHcp },
            TroubleshootingSolutionsGroup.GeneralStreamingIssuesOnly => new[]
            {
                TroubleshootingSolution.Follow3Rules, TroubleshootingSolution.TurnOffWiFi,
                TroubleshootingSolution.TurnOffBluetoothInAllNearbyDevices,
                TroubleshootingSolution.TurnOffBluetoothInOtherNearbyPhones, TroubleshootingSolution.PlaySound,
                TroubleshootingSolution.RemoveOtherBluetoothConnections
            },
            _ => new[]
            {
                TroubleshootingSolution.RestartYourHearingAids, TroubleshootingSolution.RestartTheApp,
                TroubleshootingSolution.TurnBluetoothOffAndOn, TroubleshootingSolution.UnpairHearingAids,
                TroubleshootingSolution.ClearBluetoothCache, pairAgain, TroubleshootingSolution.CheckTheBatteries,
                TroubleshootingSolution.ContactSupport, TroubleshootingSolution.TryWithoutHearingAids,
                TroubleshootingSolution.RestartYourMobileDevice, TroubleshootingSolution.Follow3Rules,
                TroubleshootingSolution.TurnOffAllOtherBluetoothDevices,
                TroubleshootingSolution.CheckForMobileDeviceUpdates,
                TroubleshootingSolution.TurnOffBluetoothInAllNearbyDevices, TroubleshootingSolution.TurnOffWiFi,
                TroubleshootingSolution.TurnOffBluetoothInOtherNearbyPhones, TroubleshootingSolution.PlaySound,
                TroubleshootingSolution.DisablePhoneSystemSounds, TroubleshootingSolution.CloseApp,
                TroubleshootingSolution.PairTvaWithHearingAidsAgain, TroubleshootingSolution.PutTvaCloserToHearingAids,
                TroubleshootingSolution.PutSilentMode, TroubleshootingSolution.ContactHcp,
                TroubleshootingSolution.Use1HearingAid, TroubleshootingSolution.ReconnectHearingAids,
                TroubleshootingSolution.RemovePairingWithOtherDevices,
                TroubleshootingSolution.RemoveOtherBluetoothConnections
            }
        };
    }
}

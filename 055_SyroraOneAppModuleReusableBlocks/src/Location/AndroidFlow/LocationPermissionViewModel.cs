/*
 * Picks the permission variant once, at construction, from the phone's location capabilities, and
 * wires two commands. Allow requests the permission and moves the flow on only on success. The
 * privacy notice command opens the marketing document and reports errors through the flow. Going
 * back is blocked in the pairing scenario.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.LogPoints.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;
using ReactiveUI;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Location.AndroidFlow;

/// <summary>
/// Android location permission screen: the wording follows what the phone can grant (plain, while-in-use or
/// precise location); Allow asks the system and moves on once the permission is there.
/// </summary>
public sealed class LocationPermissionViewModel : LocationViewModel
{
    public enum PermissionVariant
    {
        Basic,
        WhileInUse,
        Precise
    }

    public LocationPermissionViewModel(ILocationFlow flow,
        ILocationInfo locationInfo,
        IMarketingDocumentExplorer marketingDocumentExplorer,
        IPrivacyNoticeEventLogger privacyNoticeEventLogger) : base(flow, locationInfo)
    {
        // Precise is checked first, so a phone supporting both precise and while-in-use location
        // gets Precise.
        Variant = locationInfo.SupportsPreciseLocation
                      ? PermissionVariant.Precise
                      : locationInfo.SupportsLocationInUse
                          ? PermissionVariant.WhileInUse
                          : PermissionVariant.Basic;
        AllowCommand = ReactiveCommand.CreateFromTask(AllowAsync);
        // No-internet and service failures are reported through the flow, and the last callback
        // logs the privacy notice event with false.
        OpenPrivacyNoticeCommand = ReactiveCommand.CreateFromTask(() =>
            marketingDocumentExplorer.Open(MarketingDocumentType.PrivacyNotice,
                flow.NotifyNoInternetAsync,
                flow.NotifyServiceUnavailableAsync,
                () => privacyNoticeEventLogger.LogPrivacyEventAcknowledgedEvent(false)));
    }

    public PermissionVariant Variant { get; }

    public ICommand OpenPrivacyNoticeCommand { get; }

    public bool IsGoBackEnabled => !IsPairingScenario;

    private async Task AllowAsync()
    {
        // A refused request leaves the user on this screen with no further step.
        if (await LocationInfo.RequestLocationPermission())
        {
            await Flow.GoNextAsync();
        }
    }
}

/*
 * Backs the permission page, offering one command to open the app's settings and one to open the
 * privacy notice document. The flow and location info go to the base class. When the notice is
 * opened, missing internet or an unavailable service is reported back through the flow's popups.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.LogPoints.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;
using static Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument.MarketingDocumentType;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Location.IosFlow;

public sealed class LocationPermissionViewModel : LocationViewModel
{
    private IDisposable _locationSubscription;

    public LocationPermissionViewModel(ILocationFlow flow,
        ILocationInfo locationInfo,
        IDeviceSettingsLauncher deviceSettingsLauncher,
        IMarketingDocumentExplorer marketingDocumentExplorer,
        IPrivacyNoticeEventLogger privacyNoticeEventLogger) : base(flow, locationInfo)
    {
        GoToSettingsCommand = ReactiveCommand.Create(deviceSettingsLauncher.OpenAppOrDefaultPage);

        // The explorer gets the flow's two notify methods as handlers, and the last argument logs
        // the privacy notice event with false.
        OpenPrivacyNoticeCommand = ReactiveCommand.CreateFromTask(() =>
            marketingDocumentExplorer.Open(PrivacyNotice,
                flow.NotifyNoInternetAsync,
                flow.NotifyServiceUnavailableAsync,
                () => privacyNoticeEventLogger.LogPrivacyEventAcknowledgedEvent(false)));
    }

    public ICommand GoToSettingsCommand { get; }

    public ICommand OpenPrivacyNoticeCommand { get; }

    public override void BeforeNavigatedFrom()
    {
        _locationSubscription?.Dispose();
    }
}

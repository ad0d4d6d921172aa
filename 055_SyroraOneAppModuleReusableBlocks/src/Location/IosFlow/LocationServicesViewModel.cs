/*
 * Backs the page shown while location services are off, advancing the flow when the app returns to
 * the foreground with location on.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Location.IosFlow;

public sealed class LocationServicesViewModel : LocationViewModel
{
    private readonly IAppLifetimeEventsSource _appLifetimeEventsSource;

    private IDisposable _subscription;

    public LocationServicesViewModel(ILocationFlow flow, ILocationInfo locationInfo, IAppLifetimeEventsSource appLifetimeEventsSource)
        : base(flow, locationInfo)
    {
        _appLifetimeEventsSource = appLifetimeEventsSource;
    }

    public override void OnNavigatedTo()
    {
        // Listening only between OnNavigatedTo and BeforeNavigatedFrom keeps a page that is not
        // shown from advancing the flow; returning with services still off is ignored.
        _subscription = _appLifetimeEventsSource.WhenEnterForeground()
            .Where(_ => LocationInfo.LocationEnabled)
            .DoAsync(_ => Flow.GoNextAsync())
            .Subscribe();
    }

    public override void BeforeNavigatedFrom()
    {
        _subscription?.Dispose();
        _subscription = null;
    }
}

/*
 * Turns missing-release-package events from the HAL connection monitor into release package
 * downloads. Each event's info message is parsed into a configuration package descriptor. Events
 * whose message does not parse are dropped, and the rest become payloads passed to the internal
 * installer. Nothing happens until Start subscribes, and Dispose ends the subscription.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection;
using Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure.Configuration;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs;

internal sealed class ReleasePackageRefresher(
    IConnectionMonitor halConnectionObserver,
    IReleasePackageInstallerInternal releasePackageInstaller,
    IConfigurationPackageDescriptorHelper configurationPackageDescriptorHelper
) : IReleasePackageRefresher, IDisposable, IAppReadyService
{
    private IDisposable? _subscription;

    public void Start()
    {
        _subscription = SubscribeReleasePackageUpdate();
    }

    private IDisposable SubscribeReleasePackageUpdate()
    {
        // SelectMany awaits each installer Task and flattens its bool result, and Subscribe with
        // no handlers discards those results; because the installer turns exceptions into false, a
        // failed download does not end the stream.
        return halConnectionObserver.OfType<HiMissingReleasePackageEvent>()
            .Select(
                x => (
                    x.Port,
                    Descriptor: configurationPackageDescriptorHelper.Parse(x.InfoMessage)
                )
            )
            .Where(x => x.Descriptor != null)
            .Select(x => new ReleasePackagePayload(x.Port, x.Descriptor!.HiidProperty, x.Descriptor.Version))
            .SelectMany(x => releasePackageInstaller.EnsureReleasePackageInstalled(x))
            .Subscribe();
    }

    public void Dispose()
    {
        // The null-conditional covers Dispose being called before Start.
        _subscription?.Dispose();
    }
}

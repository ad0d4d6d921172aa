/*
 * Adapts IMediumDetection to a MediumDetection instance that is built only on first use. The
 * constructor captures the logger provider, controller factory, properties configuration and
 * emulator configuration in a Lazy factory, and each detection, monitoring or upgrade call
 * forwards to Lazy.Value. Disposal follows the standard dispose pattern, with the finalizer
 * passing false so that only an explicit Dispose reaches the inner object.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common;

namespace Syrora.MpHal.MediumService.Windows;

internal class MediumDetectionWrapper : IMediumDetection
{
    private readonly ILoggerProvider loggerProvider;
    /// <summary>
    /// Lazy in its default mode is thread-safe, so concurrent first calls still build a single
    /// MediumDetection.
    /// </summary>
    private readonly Lazy<MediumDetection> mediumDetection;

    public MediumDetectionWrapper(ILoggerProvider loggerProvider, IReleasableMediumControllerFactory mediumControllerFactory,
        IMediumPropertiesConfigurationProvider mediumPropertiesConfigurationProvider,
        IEmulatorConfiguration emulatorConfguration)
    {
        this.loggerProvider = loggerProvider;

        mediumDetection = new Lazy<MediumDetection>(() => new MediumDetection(this.loggerProvider,
            mediumControllerFactory, mediumPropertiesConfigurationProvider, emulatorConfguration));
    }

    private bool disposedValue;

    public Task DetectMediumsAsync(IMediumDetectionCallbackHandler mediumDetectionCallbackHandler,
        ScanMethod scanMethod, CancellationTokenSource cancellationTokenSource, params string[] mediums) => mediumDetection.Value.DetectMediumsAsync(mediumDetectionCallbackHandler, scanMethod, cancellationTokenSource, mediums);

    public void StartMonitoringAvailableMediums(IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler)
    {
        mediumDetection.Value.StartMonitoringAvailableMediums(mediumAvailabilityCallbackHandler);
    }

    public void StopMonitoringAvailableMediums(IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler)
    {
        mediumDetection.Value.StopMonitoringAvailableMediums(mediumAvailabilityCallbackHandler);
    }

    public Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler,
        string mediumConnectionString) => mediumDetection.Value.UpgradeMediumAsync(mediumUpgradeCallbackHandler, mediumConnectionString);

    protected virtual void Dispose(bool disposing)
    {
        // disposedValue turns every Dispose call after the first into a no-op.
        if (!disposedValue)
        {
            if (disposing)
            {
                // Reading Value here constructs the MediumDetection if no earlier call had done
                // so, and then disposes it.
                mediumDetection.Value.Dispose();
            }

            disposedValue = true;
        }
    }

    ~MediumDetectionWrapper()
    {
        // From the finalizer the managed MediumDetection is not touched; only the flag is set.
        Dispose(disposing: false);
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}

using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume
{
    /// <summary>
    /// Useful in cases where a logic refresh may be required before volume persistency setting is checked to decide on further actions.
    /// Checking the volume persistency requires it to be refreshed, but when it's disabled no further actions are needed.
    /// </summary>
    /// <param name="volumePersistencyManager">Manager that tracks <see cref="IVolumePersistencyManager"/>.</param>
    /// <param name="volumeManager">Manager that tracks volume settings.</param>
    /// <param name="logger">App logger.</param>
    public sealed class RefreshVolumeOnPersistencyDisabledWorker(
        IVolumePersistencyManager volumePersistencyManager,
        IRefreshVolumeManager volumeManager,
        IAppLogger<RefreshVolumeOnPersistencyDisabledWorker> logger) : IRemoteControlWorker
    {
        /// <summary>
        /// Non-null only between Start and Stop. Checking it keeps repeated Start calls from adding
        /// subscriptions.
        /// </summary>
        private IDisposable? _subscription;

        public void Start()
        {
            logger.Debug("Started");

            if (_subscription == null)
            {
                _subscription = Subscribe();
            }
        }

        public void Stop()
        {
            logger.Debug("Stopped");

            _subscription?.Dispose();
            _subscription = null;
        }

        private IDisposable Subscribe()
        {
            // Only disabled values trigger a refresh, and every false emission refreshes again.
            // Enabled values are ignored. DoAsync awaits the volume refresh inside the pipeline.
            return volumePersistencyManager.PersistencyStream
                .Where(isEnabled => !isEnabled)
                .Do(_ => logger.Debug("HI VolumePersistency disabled. Refreshing VolumeTracker to get latest volume values."))
                .DoAsync( _ => volumeManager.Refresh())
                .Subscribe();
        }
    }
}

/*
 * Merges Bluetooth state and six watch trackers into one stream of widget states and records the
 * latest one as CurrentState. A new value from any source rebuilds the state. When Bluetooth is
 * off the result is a fixed both-sides-off state, and otherwise ToWidgetState maps the watch
 * values. The stream first emits an empty unpaired state and drops repeated values. It is cold, so
 * each Subscribe runs its own chain, and CurrentState is only set once something subscribes.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;
using System.Reactive.Linq;

namespace Syrora.OneApp.Platforms.Android.Widget.AppState
{
    public sealed class WidgetStateTracker : IWidgetStateTracker
    {
        #region Fields
        private readonly IObservable<WidgetState> _watchStateObservable;
        #endregion Fields

        #region Constructors
        public WidgetStateTracker(
            IWatchTracker<WatchProgram> programWatchTracker,
            IWatchTracker<WatchSessionStatus> sessionStateWatchTracker,
            IWatchTracker<WatchVolumeSplit> volumeSplitWatchTracker,
            IWatchTracker<MainWatchVolume> mainVolumeWatchTracker,
            IWatchTracker<TinnitusWatchVolume> tinnitusVolumeWatchTracker,
            IWatchTracker<StreamingWatchVolume> streamVolumeWatchTracker,
            IBluetoothStateTracker bluetoothStateTracker,
            IAppLogger<WidgetStateTracker> logger)
        {
            // CombineLatest emits only after each source has produced at least one value. The
            // watch trackers go through StartWithNull but the Bluetooth stream does not, so
            // combined states wait for the first Bluetooth value.
            _watchStateObservable =
                Observable
                .CombineLatest(
                    bluetoothStateTracker.BluetoothStateObservable,
                    programWatchTracker.StartWithNull(),
                    sessionStateWatchTracker.StartWithNull(),
                    volumeSplitWatchTracker.StartWithNull(),
                    mainVolumeWatchTracker.StartWithNull(),
                    tinnitusVolumeWatchTracker.StartWithNull(),
                    streamVolumeWatchTracker.StartWithNull(),
                    (bluetoothOn, program, sessionStatus, volumeSplit, mainVolume, tinnitusVolume, streamVolume) =>
                    {
                        // Bluetooth off takes priority over any watch values already received, so
                        // old connection or volume data is not shown.
                        if (!bluetoothOn)
                        {
                            return GetBluetoothOffState();
                        }

                        // The first three values are nested so the shape matches ToWidgetState's
                        // parameter, where they are read back as Item1.
                        var data = ((program, sessionStatus, volumeSplit), mainVolume, tinnitusVolume, streamVolume);
                        return ToWidgetState(data);
                    }
                )
                .StartWith(GetDefaultUnpairedState()) // Start with default unpaired state, until any other state is available
                .DistinctUntilChanged() // Avoid unnecessary updates
                .Do(state =>
                {
                    // Every subscription's chain writes this value, so with several subscribers
                    // the last one to run sets it.
                    CurrentState = state;
                    logger.Debug($"[WidgetStateTracker] {CurrentState.GetType().Name}: time:{DateTime.Now} #{CurrentState.GetHashCode()}");
                });
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Unset until the first subscription emits. After that it holds the last state passed on
        /// by any subscription.
        /// </summary>
        public WidgetState CurrentState { get; private set; }
        #endregion Properties

        #region Methods
        public IDisposable Subscribe(IObserver<WidgetState> observer)
        {
            return _watchStateObservable.Subscribe(observer);
        }

        private static WidgetState ToWidgetState(
            ((WatchProgram? program, WatchSessionStatus? sessionStatus, WatchVolumeSplit? volumeSplit) sessionState,
            MainWatchVolume? mainVolume,
            TinnitusWatchVolume? tinnitusVolume,
            StreamingWatchVolume? streamVolume) data)
        {
            return new WidgetState(
                data.Item1.sessionStatus?.LeftConnectionState,
                data.Item1.sessionStatus?.RightConnectionState,
                data.Item1.program?.LeftProgram ?? data.Item1.program?.RightProgram,
                data.Item1.program?.AvailablePrograms,
                data.mainVolume?.LeftVolume,
                data.mainVolume?.RightVolume,
                data.mainVolume?.LeftMaxVolume,
                data.mainVolume?.RightMaxVolume,
                data.mainVolume?.LeftMinVolume,
                data.mainVolume?.RightMinVolume,
                data.mainVolume?.LeftMute,
                data.mainVolume?.RightMute);
        }

        private static WidgetState GetDefaultUnpairedState()
        {
            // All twelve fields are null. This is the first emission, before any source reports.
            return new WidgetState(null, null, null, null, null, null, null, null, null, null, null, null);
        }

        private static WidgetState GetBluetoothOffState()
        {
            return new WidgetState(WatchConnectionState.BluetoothOff, WatchConnectionState.BluetoothOff, null, null, null, null, null, null, null, null, null, null);
        }
        #endregion Methods
    }
}

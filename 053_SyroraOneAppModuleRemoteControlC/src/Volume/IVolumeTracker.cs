/*
 * Offers each volume source both as a stream and as a latest snapshot, plus refresh calls that ask
 * for fresh values.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

/// <summary>
/// The current main, tinnitus and streaming volumes of the instruments.
/// </summary>
public interface IVolumeTracker
{
    IObservable<VolumeMergedModel> MainVolumeObservable { get; }

    IObservable<VolumeMergedModel> TinnitusVolumeObservable { get; }

    IObservable<VolumeMergedModel> StreamingVolumeObservable { get; }

    VolumeMergedModel CurrentMain { get; }

    VolumeMergedModel CurrentTinnitus { get; }

    VolumeMergedModel CurrentStreaming { get; }

    Task Refresh();

    /// <summary>
    /// Refreshes the streaming volume of the given side only.
    /// </summary>
    Task RefreshStreaming(Side side);
}

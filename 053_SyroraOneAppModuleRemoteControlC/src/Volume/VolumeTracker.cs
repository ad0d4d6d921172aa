/*
 * Passes each volume stream and refresh call straight through to the volume manager. A missing
 * current snapshot is replaced by an empty model, so the Current properties never return null.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

/// <summary>
/// The instruments' volumes as the volume manager reports them.
/// </summary>
internal sealed class VolumeTracker : IVolumeTracker
{
    private readonly IVolumeManager _volumeManager;

    public VolumeTracker(IVolumeManager volumeManager)
    {
        _volumeManager = volumeManager;
    }

    public IObservable<VolumeMergedModel> MainVolumeObservable => _volumeManager.MainVolumeStream;

    public IObservable<VolumeMergedModel> TinnitusVolumeObservable => _volumeManager.TinnitusVolumeStream;

    public IObservable<VolumeMergedModel> StreamingVolumeObservable => _volumeManager.StreamingVolumeStream;

    /// <summary>
    /// With both sides null, VolumeCalculator.GetMergedData returns null for this model.
    /// </summary>
    public VolumeMergedModel CurrentMain => _volumeManager.CurrentMain ?? new VolumeMergedModel(null, null);

    public VolumeMergedModel CurrentTinnitus => _volumeManager.CurrentTinnitus ?? new VolumeMergedModel(null, null);

    public VolumeMergedModel CurrentStreaming => _volumeManager.CurrentStreaming ?? new VolumeMergedModel(null, null);

    public Task Refresh() => _volumeManager.Refresh();

    /// <summary>
    /// Turns the side into two flags: Left gives (true, false), Right gives (false, true), and any
    /// other Side value gives both false.
    /// </summary>
    public Task RefreshStreaming(Side side) => _volumeManager.RefreshStreaming(side == Side.Left, side == Side.Right);
}

/*
 * Observable volume state for one side of one source. The bounds, level and mute flag raise change
 * notifications, and both Update overloads copy values into the existing instance, so bindings
 * keep following the same object. State adds a readiness flag derived from VolumeControlState.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

public class VolumeDataModel: ReactiveObject
{
    /// <summary>
    /// Leaves every number at 0, not muted and State null, so IsReady starts false.
    /// </summary>
    public VolumeDataModel()
    {
    }

    public VolumeDataModel(int minimumVolumeRange, int maximumVolumeRange, int volume, bool isMuted)
    {
        MinimumVolumeRange = minimumVolumeRange;
        MaximumVolumeRange = maximumVolumeRange;
        Volume = volume;
        IsMuted = isMuted;
    }

    public void Update(VolumeDataModel newData)
    {
        MinimumVolumeRange = newData.MinimumVolumeRange;
        MaximumVolumeRange = newData.MaximumVolumeRange;
        Volume = newData.Volume;
        IsMuted = newData.IsMuted;
    }

    /// <summary>
    /// A null VolumeData is ignored and all four properties keep their previous values.
    /// </summary>
    public void Update(VolumeData volume)
    {
        if (volume != null)
        {
            MinimumVolumeRange = volume.Minimum;
            MaximumVolumeRange = volume.Maximum;
            Volume = volume.Value;
            IsMuted = volume.IsMuted;
        }
    }
    
    [Reactive]
    public int MinimumVolumeRange { get; set; }

    [Reactive]
    public int MaximumVolumeRange { get; set; }

    [Reactive]
    public int Volume { get; set; }

    [Reactive]
    public bool IsMuted { get; set; }

    private VolumeControlState? _state;
    public VolumeControlState? State
    { 
        get => _state; 
        set 
        {   
            this.RaiseAndSetIfChanged(ref _state, value);
            // IsReady has no backing field, so its notification is raised by hand on every State
            // assignment, even when the value did not change.
            this.RaisePropertyChanged(nameof(IsReady)); 
        }
    }
    public bool IsReady => State == VolumeControlState.Ready;
}

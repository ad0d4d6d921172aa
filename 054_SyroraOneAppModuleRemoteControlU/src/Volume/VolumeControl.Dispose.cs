namespace Syrora.OneApp.Module.RemoteControl.UI.Volume;

public sealed partial class VolumeControl
{
    /// <summary>Ends the running volume/mute measurement and stops the bar animations.</summary>
    public void Dispose()
    {
        _sensor?.Dispose();
        _sensor = null;
        this.AbortAnimation(HeightAnimationHandle);
        this.AbortAnimation(DisconnectedStateAnimationHandle);
    }
}

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl;

public interface IRemoteControlWorker
{
    /// <summary>
    ///     Start must initialize listening for remote control updates.
    ///     Based on subscribed type, a initialial state of remote control wold be build.
    ///     The updates will be applied on top of this staterule
    /// </summary>
    void Start();

    /// <summary>
    /// Stops listening for remote control updates begun by Start.
    /// </summary>
    void Stop();
}

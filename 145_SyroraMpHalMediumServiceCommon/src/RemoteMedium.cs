using System;

namespace Syrora.MpHal.MediumService.Common;

/// <summary>
/// Class for hosting events raised by RemoteMedium service.
/// </summary>
public class RemoteMedium : IRemoteMedium, IRemoteMediumNotify
{
    /// <summary>
    /// Event raised when RemoteMedium was requested by client to be closed or an error with the connection to the HI was detected.
    /// </summary>
    public event EventHandler<RemoteMediumErrorEventArgs> RemoteMediumError;


    /// <summary>
    ///  Method for notifying MediumService client of an error with the connection to the Hearing Instrument.
    /// </summary>
    /// <param name="remoteMediumErrorEventArgs"></param>
    public void NotifyRemoteMediumError(RemoteMediumErrorEventArgs remoteMediumErrorEventArgs)
    {
        // The null-conditional call skips raising the event when nobody is subscribed.
        RemoteMediumError?.Invoke(this, remoteMediumErrorEventArgs);
    }
}

/*
 * Receives remote medium errors as a single event-args object.
 */
namespace Syrora.MpHal.MediumService;

public interface IRemoteMediumNotify
{
    void NotifyRemoteMediumError(RemoteMediumErrorEventArgs remoteMediumErrorEventArgs);
}

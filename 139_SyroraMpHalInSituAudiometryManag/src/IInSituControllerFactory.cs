/*
 * Creates a controller bound to one session and port pair.
 */
namespace Syrora.MpHal.InSituAudiometryManager;

public interface IInSituControllerFactory
{
    IInSituController Create(string sessionId, string port);
}

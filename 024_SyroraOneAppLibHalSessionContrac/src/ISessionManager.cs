/*
 * Contract for session modes: an asynchronous change that returns a success flag, a directly
 * settable current mode, and initialization.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts;

public interface ISessionManager
{
    public Task<bool> SetSessionModeAsync(SessionMode.SessionMode sessionMode);
    public SessionMode.SessionMode CurrentSessionMode { get; set; }
    void Initialize();
}

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;

/// <summary>
/// Emits what changed about the connected hearing instruments (another pair, a new fitting) each time the session
/// is activated.
/// </summary>
public interface IHiChangeDetector : IObservable<HiChangeType>
{
}

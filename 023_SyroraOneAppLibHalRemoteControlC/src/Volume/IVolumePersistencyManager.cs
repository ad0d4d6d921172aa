using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

/// <summary>
/// Manager that handles volume persistency.
/// </summary>
public interface IVolumePersistencyManager
{
    /// <summary>
    /// Gets a stream of if persistency is enabled.
    /// </summary>
    IObservable<bool> PersistencyStream { get; }

    /// <summary>
    /// Gets a value indicating whether persistency is enabled.
    /// </summary>
    bool PersistencyEnabled { get; }

    /// <summary>
    /// Sets the volume persistency on the hearing instrument.
    /// </summary>
    /// <param name="isEnabled">If persistency should be enabled or not.</param>
    /// <param name="token">A cancellation token.</param>
    /// <returns>A task. Task succeeded.</returns>
    Task<bool> SetVolumePersistenceAsync(bool isEnabled, CancellationToken token);

    /// <summary>
    /// Determines whether this feature is support or not.
    /// </summary>
    /// <returns>A Boolean.</returns>
    bool IsHiPersistenceAvailable();
}

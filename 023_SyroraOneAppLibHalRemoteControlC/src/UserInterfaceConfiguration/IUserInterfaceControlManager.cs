using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;

/// <summary>
/// Manager that handles the UI Configuration.
/// </summary>
public interface IUserInterfaceControlManager
{
    /// <summary>
    /// Gets a stream of UI configuration.
    /// </summary>
    IObservable<HiData<ConfigurationData>> ConfigurationStream { get; }

    /// <summary>
    /// Gets the UI configuration.
    /// </summary>
    HiData<ConfigurationData> ConfigurationState { get; }

    /// <summary>
    /// Refreshes the data.
    /// </summary>
    /// <returns>Refresh succeeded.</returns>
    Task<bool> Refresh();

    /// <summary>
    /// Sets the UI configuration state.
    /// </summary>
    /// <param name="newState">The new configuration.</param>
    /// <param name="token">A cancellation token.</param>
    /// <returns>A task.</returns>
    Task<bool> SetState(HiData<ConfigurationData> newState, CancellationToken token);

    /// <summary>
    /// Determines whether this manager is supported or not.
    /// </summary>
    /// <returns>A task, with TRUE if supported.</returns>
    Task<bool> IsSupported();
}

using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.AboutTheApp.Core.HelpAndSupport.VideoInstructions;

/// <summary>
/// Defines the <see cref="IVideoInstructionsFacade" />
/// </summary>
public interface IVideoInstructionsFacade
{
    /// <summary>
    /// The CheckIfVideoInstructionsAreAvailable.
    /// </summary>
    /// <returns>The <see cref="Task"/> containing the <see cref="bool"/>.</returns>
    Task<bool> CheckIfVideoInstructionsAreAvailable();

    /// <summary>
    /// The CheckIfLabelIsAvailable.
    /// </summary>
    /// <returns>The <see cref="Task"/> containing the <see cref="string"/>.</returns>
    Task<string?> CheckIfLabelIsAvailable();

    /// <summary>
    /// The Open.
    /// </summary>
    /// <param name="onNoInternet">The onNoInternet<see cref="Func{Task}"/>.</param>
    /// <param name="onServiceNotAvailable">The onServiceNotAvailable<see cref="Func{Task}"/>.</param>
    /// <param name="onSuccess">The onSuccess<see cref="Func{Task}?"/>.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    Task Open(Func<Task> onNoInternet, Func<Task> onServiceNotAvailable, Func<Task>? onSuccess = null);
}

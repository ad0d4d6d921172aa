using System.Collections.Generic;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

/// <summary>
/// Connection status that informs a connected hearing instrument can be communicated with.
/// Also includes compatible contract for service as a part of initialization.
/// </summary>
[Open]
public class ActivatedStatus : ConnectedStatus
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ActivatedStatus"/> class.
    /// </summary>
    /// <param name="compatibleContracts">Contracts supported by both client and device.</param>
    public ActivatedStatus(IReadOnlyList<UtlService>? compatibleContracts = null)
    {
        // Null is kept as is, not turned into an empty list: null means the device sent no
        // contracts, and the support checks then treat every service as available, while an empty
        // list means none are.
        CompatibleServices = compatibleContracts;
    }

    /// <summary>
    /// Gets the list of services compatible between both client and device.
    /// </summary>
    public IReadOnlyList<UtlService>? CompatibleServices { get; }
}

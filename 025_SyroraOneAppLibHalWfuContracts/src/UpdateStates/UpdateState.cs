/*
 * Snapshot of one instrument's update: its token, serial number, side and current step.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;

public sealed class UpdateState
{
    public UpdateState(Guid updateToken, string serialNumber, Side side, HiUpdateStep step)
    {
        UpdateToken = updateToken;
        SerialNumber = serialNumber;
        Side = side;
        Step = step;
    }

    /// <summary>
    /// A Guid here, while the update event records carry the token as a string.
    /// </summary>
    public Guid UpdateToken { get; }
    public string SerialNumber { get; }
    public Side Side { get; }
    public HiUpdateStep Step { get; }
}

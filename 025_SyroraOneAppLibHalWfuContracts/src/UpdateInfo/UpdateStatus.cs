/*
 * Status values carried by status event records.
 */
namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;

public enum UpdateStatus
{
    Initial,
    Started,
    Completed,
    Finalized,
    Failed,
    /// <summary>
    /// Failed is implicitly 4, so this explicit 5 continues the sequence.
    /// </summary>
    FirmwareTransferring = 5
}

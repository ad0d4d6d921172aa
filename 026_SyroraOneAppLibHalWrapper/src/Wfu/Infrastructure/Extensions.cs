/*
 * Translates a HAL device update status into the contract UpdateStatus, folding most pairs of HAL
 * values onto a single contract value.
 */
using System;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;
using DeviceUpdateStatus = Syrora.MpHal.DeviceUpdateManager.DeviceUpdateStatus;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure;

internal static class Extensions
{
    /// <summary>
    /// Maps each HAL device status to the contract status its name means.
    /// </summary>
    public static UpdateStatus ToUpdateStatus(this DeviceUpdateStatus status)
    {
        // Two HAL values feed each contract status except FirmwareTransferring; for example, both
        // ReadyForUpdate and Initial become Initial. Any value not listed, including a newly added
        // HAL enum member, throws ArgumentOutOfRangeException rather than being mapped.
        return status switch
        {
            DeviceUpdateStatus.Initial or DeviceUpdateStatus.ReadyForUpdate => UpdateStatus.Initial,
            DeviceUpdateStatus.Completed or DeviceUpdateStatus.UpdateFinished => UpdateStatus.Completed,
            DeviceUpdateStatus.Finalized or DeviceUpdateStatus.TerminatingUpdate => UpdateStatus.Finalized,
            DeviceUpdateStatus.Failed or DeviceUpdateStatus.IllegalState => UpdateStatus.Failed,
            DeviceUpdateStatus.FirmwareTransferring => UpdateStatus.FirmwareTransferring,
            DeviceUpdateStatus.Started or DeviceUpdateStatus.UpdateInProgress => UpdateStatus.Started,
            _ => throw new ArgumentOutOfRangeException(nameof(status), status, null)
        };
    }
}

/*
 * Maps the hardware layer's in-situ audiometry measurement status onto the business-logic enum of
 * the same name; the alias makes the short name mean the hardware type.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

using global::Galmeria.Phoenix.BusinessLogic.InSituAudiometry;
using MeasurementStatus = global::Syrora.MpHal.InSituAudiometryManager.MeasurementStatus;

internal static class MeasurementStatusExtensions
{
    /// <summary>
    /// InProgress, NotStarted and Done map one-to-one; every other value becomes null, so a caller
    /// cannot tell an unmapped status from no status.
    /// </summary>
    internal static global::Galmeria.Phoenix.BusinessLogic.InSituAudiometry.MeasurementStatus? ToPhoenixType(this MeasurementStatus measurementStatus) =>
        measurementStatus switch
            {
                MeasurementStatus.InProgress => global::Galmeria.Phoenix.BusinessLogic.InSituAudiometry.MeasurementStatus.InProgress, 
                MeasurementStatus.NotStarted => global::Galmeria.Phoenix.BusinessLogic.InSituAudiometry.MeasurementStatus.NotStarted, 
                MeasurementStatus.Done => global::Galmeria.Phoenix.BusinessLogic.InSituAudiometry.MeasurementStatus.Done, 
                _ => null
            };
}

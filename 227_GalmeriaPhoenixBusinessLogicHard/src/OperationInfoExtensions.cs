using Syrora.MpHal.HIConnectionManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Extensions for Operation info conversion.
/// </summary>
internal static class OperationInfoExtensions
{
    /// <summary>
    /// Convert MPHAL operation info to phoenix operation info.
    /// </summary>
    /// <param name="operationInfo">MPHAL operation info.</param>
    /// <returns>Phoenix operation info.</returns>
    internal static global::Galmeria.Phoenix.BusinessLogic.HIConnection.OperationInfo ToPhoenixType(this global::Syrora.MpHal.HIConnectionManager.OperationInfo operationInfo)
    {
        // Name and the parameter members are assigned as they are. Any reference-typed parameter
        // lists are shared with the source, not copied.
        return new global::Galmeria.Phoenix.BusinessLogic.HIConnection.OperationInfo()
        {
            Name = operationInfo.Name,
            InputParameters = operationInfo.InputParameters,
            OutputParameters = operationInfo.OutputParameters
        };
    }
}

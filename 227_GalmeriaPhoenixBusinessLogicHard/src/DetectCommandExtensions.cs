using Syrora.MpHal.HIConnectionManager;
using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Extensions for Detect command conversion.
/// </summary>
internal static class DetectCommandExtensions
{
    /// <summary>
    /// Convert MPHAL Detect command to phoenix command.
    /// </summary>
    /// <param name="detectCommand">MPHAL Detect command.</param>
    /// <returns>Phoenix Detect command.</returns>
    internal static global::Galmeria.Phoenix.BusinessLogic.HIConnection.DetectCommand ToPhoenixType(this global::Syrora.MpHal.HIConnectionManager.DetectCommand detectCommand)
    {
        // The three members are assigned directly, with no null checks or validation.
        return new global::Galmeria.Phoenix.BusinessLogic.HIConnection.DetectCommand
        {
            // Input and Output are assigned as they are. Any reference-typed values are shared
            // with the source, not copied.
            Name = detectCommand.Name,
            Input = detectCommand.Input,
            Output = detectCommand.Output
        };
    }

    /// <summary>
    /// Convert phoenix Detect command to MPHAL command.
    /// </summary>
    /// <param name="detectCommand">Phoenix Detect command.</param>
    /// <returns>MPHAL Detect command.</returns>
    internal static global::Syrora.MpHal.HIConnectionManager.DetectCommand ToHalType(this global::Galmeria.Phoenix.BusinessLogic.HIConnection.DetectCommand detectCommand) 
    {

        // This mirrors ToPhoenixType field for field. A member added to one command type must be
        // added to both methods to keep the round trip lossless.
        return new global::Syrora.MpHal.HIConnectionManager.DetectCommand
        {
            // Name, Input and Output are passed through unchanged. Empty or null values reach the
            // hardware layer as they are.
            Name = detectCommand.Name, 
            Input = detectCommand.Input,
            Output = detectCommand.Output,
        }; 
    }
}

using System;
using Syrora.MpHal.HIConnectionManager;
using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Extensions for Session info conversion.
/// </summary>
internal static class SessionInfoExtensions
{
    /// <summary>
    /// Convert phoenix session info to MPHAL session info.
    /// </summary>
    /// <param name="sessionInfo">Phoenix session info.</param>
    /// <returns>MPHAL session info.</returns>
    internal static global::Syrora.MpHal.HIConnectionManager.SessionInfo ToHalType(this global::Galmeria.Phoenix.BusinessLogic.HIConnection.SessionInfo sessionInfo) 
    {
        // Only the three application members are set. Any other members of the hardware-layer
        // session info keep their default values. Null inputs are passed through unchanged.
        return new global::Syrora.MpHal.HIConnectionManager.SessionInfo
        {
            ApplicationId = sessionInfo.ApplicationId, 
            ApplicationReleaseType = sessionInfo.ApplicationReleaseType,
            ApplicationVersion = sessionInfo.ApplicationVersion

        }; 
    }
}

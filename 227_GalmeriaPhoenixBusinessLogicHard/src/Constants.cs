using System;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class Constants
    {
        /// <summary>
        /// Given in milliseconds: 60 × 1000 = 60000, which is 60 seconds.
        /// </summary>
        internal const int InSituAudiometryModeTransitionWait = 60 * 1000; // 60 sec

        internal const string HalAccessFacadeTag = "HalAccessFacade";
        internal const string HalManagerAdapterTag = "HalManagerAdapter";

        /// <summary>
        /// Contains the key to be used in RecordError() that indicates an error context information is present.
        /// </summary>
        internal static string ErrorContext = "ErrorContext_" + Guid.NewGuid().ToString();
    }
}

using System;
using System.Threading.Tasks;

using Galmeria.Phoenix.BusinessLogic.CoreDump;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks
{
    /// <summary>
    /// Interface for Hal Hermetization wrapper
    /// </summary>
    internal interface IHalHermetizationWrapper
    {
        /// <summary>
        /// apply update with a combinedUpdatePackage
        /// </summary>
        /// <param name="updatePackage">The upgrade package</param>
        /// <returns>if the beginsession in CUAS successful <c>true</c>; otherwise <c>false</c></returns>
        Task<bool> ApplyUpdate(CombinedUpdatePackage updatePackage);

        /// <summary>
        /// begin a sopi session
        /// </summary>
        /// <returns> if the session began correctly <c>true</c>; otherwise <c>false</c></returns>
        Task<bool> BeginSession();

        /// <summary>
        /// End the sopi-session
        /// </summary>
        /// <param name="keepSopiSession">instruct if the session should be restarted proir to closing</param>
        /// <returns> if the session closed correctly <c>true</c>; otherwise <c>false</c></returns>
        Task<bool> EndSession(bool keepSopiSession);

        /// <summary>
        /// Please call in order to close the connection and free memory
        /// </summary>
        void Close();

        /// <summary>
        /// Reads all Core Dumps
        /// </summary>
        /// <param name="previousCoreDumpFlowStatus"> The CoreDump flow status</param>
        /// <param name="mediumSessionId">Id of the medium the instrument is connected on</param>
        /// <param name="port">Connected port</param>
        Task<(CoreDumpData coreDumpData, CoreDumpReadingStatus status)> ReadCoreDumpsAsync(CoreDumpReadingStatus previousCoreDumpFlowStatus, string mediumSessionId, string port);

        /// <summary>
        /// Updates the core dump status
        /// </summary>
        /// <param name="previousCoreDumpFlowStatus">coreDumpFlow</param>
        /// <param name="mediumConnectionSessionId">medium</param>
        /// <param name="port">port for identification on the medium</param>
        /// <param name="mediumSupportsCoreDumpQuerying">whether or not querying for coredumps is supported by the medium</param>
        /// <param name="coreDumpReadingEnabledInPreferences">whether or not core dump reading is specified in the preferences</param>
        /// <param name="releasePackage">releasePackage</param>
        /// <param name="productModel">instrument productmodel</param>
        /// <param name="instrumentSerialNumber">instrument serial number</param>
        Task<CoreDumpReadingStatus> UpdateCoreDumpStatusAsync(CoreDumpReadingStatus previousCoreDumpFlowStatus, string mediumConnectionSessionId, string port
                                                             , bool mediumSupportsCoreDumpQuerying, bool coreDumpReadingEnabledInPreferences, Version releasePackage, string productModel
                                                             , string instrumentSerialNumber);
    }
}

using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.MediumDetection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Detection, upgrade and availability monitoring of programming mediums. Start and stop calls
    /// are made per session id, and detection results arrive only through the callbacks. The
    /// manager is IDisposable, so its owner must dispose it when done.
    /// </summary>
    public interface IMediumDetectionManager : IDisposable
    {
        /// <summary>
        /// Seek out specific programming mediums
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="detectionCallbacks"></param>
        /// <param name="detectionScanMethod"></param>
        /// <param name="mediums">Names of the mediums, fx: HiMSA1</param>
        Task DetectMediumsAsync(string sessionId, IMediumDetectionCallbacks detectionCallbacks, DetectionScanMethod detectionScanMethod, params string[] mediums);

        /// <summary>
        /// Prematurely terminate detection process
        /// </summary>
        /// <param name="sessionId"></param>
        Task AbortDetectionAsync(string sessionId);

        /// <summary>
        /// Upgrades the medium's firmware to the firmware package supplied with the object
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="upgradeCallbacks"></param>
        /// <param name="programmingMedium"></param>
        Task UpgradeMediumAsync(string sessionId, IMediumUpgradeCallbacks upgradeCallbacks, ProgrammingMedium programmingMedium);

        /// <summary>
        /// Starts monitoring of medium availability.
        /// This method will immediately start and stop an availability detection, and for every detected medium, the AvailabilityChanged callback will be raised.
        /// After the method call, the medium detection manager will constantly attempt to detect the availability and react to changes in the availability of a medium.
        ///
        /// Note: you must subscribe/register with scopes and paths else you will receive only info messages ("Detecting availability..") in your callback.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="availabilityCallback"></param>
        void StartMonitoringAvailableMediums(string sessionId, IMediumAvailabilityCallbacks availabilityCallback);

        /// <summary>
        /// Stops monitoring of medium
        /// </summary>
        /// <param name="sessionId"></param>
        void StopMonitoringAvailableMediums(string sessionId);
    }
}

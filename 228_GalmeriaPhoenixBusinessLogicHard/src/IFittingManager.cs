using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.Fitting;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Per-port access to instrument fitting data within a session. SetDeviceDataAsync writes
    /// without committing; FlushDeviceDataAsync is what commits device data to non-volatile memory,
    /// so skipping the flush leaves written values uncommitted. GetDeviceDataAsync treats null or
    /// empty scopes as "read everything", which is the slowest read. The returned HiidData holds
    /// only properties valid at request time, so callers must not assume every requested name is
    /// present. TransformDeviceDataToRuntimeEffects is synchronous and touches no port; it only
    /// formats values already in the given DeviceData into a semicolon-separated string. The two
    /// ClearEndUserSettingsAsync overloads differ only in whether a list of end user setting names
    /// is supplied.
    /// </summary>
    public interface IFittingManager
    {
        /// <summary>
        /// Writes Hiid data to the specified port.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="hiidData"></param>
        Task SetHiidDataAsync(string sessionId, string port, HiidData hiidData);

        /// <summary>
        /// Requests all available Hiid data from the mediSessionConnection.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="hiidPropertyNames"></param>
        /// <returns>The returned HiidData objects contains all Hiid properties that was valid at the request.</returns>
        Task<HiidData> GetHiidDataAsync(string sessionId, string port, IReadOnlyCollection<string> hiidPropertyNames);

        /// <summary>
        /// Writes data to the specified port.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="data"></param>
        /// <param name="persistanceOption"></param>
        Task SetDeviceDataAsync(string sessionId, string port, DeviceData data, SetDeviceDataPersistanceOption persistanceOption = SetDeviceDataPersistanceOption.None);

        /// <summary>
        /// Reads out all device data.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="hipcConfiguration"></param>
        /// <param name="scopes">List of device data scopes to read. E.g. "memorySession", "dataLoggingCounters". Null or an empty
        /// list reads out everything (default).
        /// </param>
        /// <param name="retrievalOption"></param>
        Task<DeviceData> GetDeviceDataAsync(string sessionId, string port, IReadOnlyDictionary<string, object> hipcConfiguration,
            string[] scopes = null, DeviceDataRetrievalOption retrievalOption = DeviceDataRetrievalOption.None);

        /// <summary>
        /// Reads out logged usage data.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        Task<LoggedUsageData> GetLoggedUsageDataAsync(string sessionId, string port);

        /// <summary>
        /// Reads out all logged VC data.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        Task<LoggedVCData> GetAllLoggedVCDataAsync(string sessionId, string port);

        /// <summary>
        /// Reads out auto adaptation counter.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        Task<AdaptationProgressData> GetAutoAdaptationCounterAsync(string sessionId, string port);

        /// <summary>
        /// Commit device data in device's non-volatile memory
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="persistanceOption"></param>
        Task FlushDeviceDataAsync(string sessionId, string port, FlushDeviceDataPersistanceOption persistanceOption);

        /// <summary>
        /// Puts together a string containing the fitting data a list separated by a semi colon (;). This can then be shared with runtime e.g. in remote assistance.
        /// </summary>
        /// <param name="data"></param>
        /// <returns>fitting data picked from the device data as a string list </returns>
        string TransformDeviceDataToRuntimeEffects(DeviceData data);

        /// <summary>
        /// Gets the instrument's active program
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        Task<string> GetProgramAsync(string sessionId, string port);

        /// <summary>
        /// Sets the instrument's active program
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="program"></param>
        Task SetProgramAsync(string sessionId, string port, string program);

        /// <summary>
        /// Clears EUS in memory session
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="eusNames"></param>
        Task ClearEndUserSettingsAsync(string sessionId, string port, string[] eusNames);

        /// <summary>
        /// Clears EUS in memory session
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        Task ClearEndUserSettingsAsync(string sessionId, string port);
    }
}

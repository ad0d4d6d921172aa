using Syrora.MpHal.HearingInstrumentContracts;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Syrora.MpHal.FittingManager
{
    #region DATA CONTRACTS

    /// <summary>
    /// The members are typed as interfaces, so DataContractSerializer can only send them if each
    /// concrete runtime type is listed here. Assigning a dictionary type not listed here makes
    /// serialization fail. Keep this list in step with LoggedUsageData.
    /// </summary>
    [DataContract, KnownType(typeof(ReadOnlyDictionary<string, double>)), KnownType(typeof(ReadOnlyDictionary<string, int>)), KnownType(typeof(ReadOnlyDictionary<string, string>))]
    public class LoggedVCData
    {
        /// <summary>
        /// Any of the three dictionaries may arrive null, because nothing here requires it to be
        /// set.
        /// </summary>
        [DataMember]
        public IReadOnlyDictionary<string, double> DoubleValues { get; set; }
        [DataMember]
        public IReadOnlyDictionary<string, int> IntValues { get; set; }
        [DataMember]
        public IReadOnlyDictionary<string, string> StringValues { get; set; }
    }

    /// <summary>
    /// This repeats the KnownType list of LoggedVCData for the same reason. A dictionary type added
    /// to one class must also be added here if it is assigned here.
    /// </summary>
    [DataContract, KnownType(typeof(ReadOnlyDictionary<string, double>)), KnownType(typeof(ReadOnlyDictionary<string, int>)), KnownType(typeof(ReadOnlyDictionary<string, string>))]
    public class LoggedUsageData
    {
        [DataMember]
        public IReadOnlyDictionary<string, double> DoubleValues { get; set; }
        [DataMember]
        public IReadOnlyDictionary<string, int> IntValues { get; set; }
        [DataMember]
        public IReadOnlyDictionary<string, string> StringValues { get; set; }
    }

    /// <summary>
    /// AdaptationProgress travels as a bare double. No range or unit is enforced by this contract,
    /// so callers must not assume one.
    /// </summary>
    [DataContract]
    public class AdaptationProgressData
    {
        [DataMember]
        public double AdaptationProgress { get; set; }
        [DataMember]
        public string DataStatus { get; set; }
    }

    /// <summary>
    /// All is the zero value, so an unset or defaulted option means a full read. It is also the
    /// default in GetDeviceDataAsync.
    /// </summary>
    [DataContract]
    public enum DeviceDataRetrievalOption
    {
        /// <summary>
        /// The names marked EnumMember go on the wire. Renaming one breaks peers that still use the
        /// old name.
        /// </summary>
        [EnumMember]
        All,
        [EnumMember]
        EndUserSettingsOnly,
        // The fitting manager (132) names the full read "Default".
        Default = All,
        BypassFittingStateCheck = 3,
        // Options the hardware-abstraction facade maps from Phoenix; a read from the device is the full read of a fitted
        // instrument and the end-user settings of one not fitted yet.
        Cached = 4, FromDevice = 5,

    }

    #endregion

    /// <summary>
    /// AudibleAndBackgroundPersist is the default persistance mode of SetDeviceDataAsync. Renaming
    /// or removing it changes every call that omits the argument.
    /// </summary>
    [DataContract]
    public enum SetDeviceDataPersistanceOption
    {
        [EnumMember]
        AudibleAndBackgroundPersist,
        [EnumMember]
        AudibleAndInstantlyPersist,
        [EnumMember]
        AudibleOnly,
        [EnumMember]
        PersistOnly,
        None,
        DefaultIsi,
        TargetIsi,
        UserMemory,
        // Options the hardware-abstraction facade maps to and from Phoenix.
        ToCachedAndQuickSyncImage = 8, ToCachedImage = 9, ToHi = 10, ToQuickSyncImage = 11,
    }

    /// <summary>
    /// These names are serialized as written. Renaming a member breaks compatibility with peers
    /// built against the current names.
    /// </summary>
    [DataContract]
    public enum FlushDeviceDataPersistanceOption
    {
        [EnumMember]
        Audible,
        [EnumMember]
        AudibleAndPersisted,
        None,
        DefaultIsi,
        // Options the hardware-abstraction facade maps from Phoenix.
        FromCachedImage = 4, FromQuickSyncImage = 5,
    }

    /// <summary>
    /// Every asynchronous call takes a sessionId and port pair, which picks the session and
    /// instrument it acts on. TransformDeviceDataToRuntimeEffects is the only member that needs
    /// neither and runs synchronously.
    /// </summary>
    public interface IFittingManager
    {
        #region HIID data

        /// <summary>
        ///  Gets available HIID data on the device. Only returns data for the listed properties.
        /// </summary>
        /// <param name="hiidPropertyNames">The HIID properties it should read</param>
        Task<HiidData> GetHiidDataAsync(string sessionId, string port, IReadOnlyCollection<string> hiidPropertyNames);

        /// <summary>
        ///  Writes settings from runtime effects to the hearing instrument (if connected).
        ///  This is not written to the hearing instrument in an audible fashion.
        /// </summary>
        Task SetHiidDataAsync(string sessionId, string port, HiidData hiidUpdates);

        /// <summary>
        ///  Waits for all parameter writes to complete and then applies all transformed parameters to the hardware.
        /// </summary>
        Task ApplyHwTransformationsAsync(string sessionId, string port);

        #endregion

        #region Device settings


        /// <summary>
        /// Writes adjustment data to the device with specified persistance mode
        /// </summary>
        /// <param name="data">Data to write to the device</param>
        /// <param name="persistanceOption">Persistance mode to apply when writing the data</param>
        Task SetDeviceDataAsync(string sessionId, string port, DeviceData data, SetDeviceDataPersistanceOption persistanceOption = SetDeviceDataPersistanceOption.AudibleAndBackgroundPersist);

        /// <summary>
        /// Receive all available adjustment data from the device
        /// </summary>
        /// <param name="hipcConfiguration">A string-LdValue dictionary of LdValues that correspond to the HIPC configuration</param>
        Task<DeviceData> GetDeviceDataAsync(string sessionId, string port, IReadOnlyDictionary<string, object> hipcConfiguration, string[] scopes = null, DeviceDataRetrievalOption retrievalOption = DeviceDataRetrievalOption.All);

        ///<summary>Retrieves the LoggedUsageData from the device.</summary>
        ///<returns>The LoggedUsageData for the current HI. This struct contains meta-data about the HI usage (eg. number of hours worneat the moment of readout).</returns>
        Task<LoggedUsageData> GetLoggedUsageDataAsync(string sessionId, string port);

        ///<summary>
        ///<para>Retrieves the "LoggedVcData" from the device.</para>
        ///<para>Contains meta-data about the fitting and it's relation to the HI It reads 
        ///out Per-Intensity-Group And Per-Program data</para></summary>
        ///<returns>The "LoggedVcData" for the current HI. It contains meta-data about the fitting and it's relation to the HI</returns>
        Task<LoggedVCData> GetAllLoggedVCDataAsync(string sessionId, string port);

        /// <summary>
        /// Gets the current auto adaptation counter and data status
        /// </summary>
        Task<AdaptationProgressData> GetAutoAdaptationCounterAsync(string sessionId, string port);

        /// <summary>
        /// Gets the array of scopes for the EUS settings
        /// </summary>
        /// <returns>Array of scopes for EUS</returns>
        Task<string[]> GetEndUserScopesAsync(string sessionId, string port);

        /// <summary>
        /// Clears the EndUserSettings for the HearingInstrument device.
        /// </summary>
        Task ClearEndUserSettingsAsync(string sessionId, string port);
        /// <summary>
        /// Clears the given EndUserSettings for the HearingInstrument device.
        /// </summary>
        /// <param name="eusNames">List of EndUserSettings defaults to clear</param>
        Task ClearEndUserSettingsAsync(string sessionId, string port, string[] eusNames);

        /// <summary>
        /// Flushes device data with the given persistance option
        /// </summary>
        Task FlushDeviceDataAsync(string sessionId, string port, FlushDeviceDataPersistanceOption persistanceOption);

        #endregion

        /// <summary>
        /// Transforms device data to RuntimeEffects.
        /// </summary>
        /// <param name="data">Data to transform to RuntimeEffects</param>
        /// <returns>String representation of the transformed data.</returns>
        string TransformDeviceDataToRuntimeEffects(DeviceData data);

        /// <summary>
        /// Restores all settings to the start state
        /// </summary>
        Task RestoreSettingsAsync(string sessionId, string port);

        /// <summary>
        /// The program travels as a plain string, and its format is not defined by this contract.
        /// </summary>
        Task<string> GetProgramAsync(string sessionId, string port);

        /// <summary>
        /// Pass the program in the same string form that GetProgramAsync returns.
        /// </summary>
        Task SetProgramAsync(string sessionId, string port, string program);
    }
}

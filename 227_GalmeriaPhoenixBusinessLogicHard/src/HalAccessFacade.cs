/*
 * Routes calls from twelve manager interfaces to replaceable back ends. Each interface member
 * forwards, with its arguments unchanged, to whatever object the matching IProviderStrategy
 * currently holds. The constructor first keeps the twelve strategy objects, then seeds each one
 * with the instance injected under the name "HalManagerAdapter"; after that, the public
 * Set...Provider methods can swap any single back end at run time. Every forwarding member reads
 * the strategy's Provider at the moment it is called, so a swap affects later calls but not work
 * already started. The facade stores no session, port or device state of its own, and results and
 * tasks come back exactly as the provider produces them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
using Galmeria.Phoenix.BusinessLogic.CoreDump;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.AutoAdaptation;
using Galmeria.Phoenix.BusinessLogic.DeviceDataUpdate;
using Galmeria.Phoenix.BusinessLogic.DeviceSimulation;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;
using Galmeria.Phoenix.BusinessLogic.Fitting;
// using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacadeInterface;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometry;
using Galmeria.Phoenix.BusinessLogic.MediumDetection;
using Galmeria.Phoenix.BusinessLogic.Utility;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HalDataTypes;
// using BondingInfo = Galmeria.Phoenix.BusinessLogic.Utility.BondingInfo;
using BondingPreservationInformation = Galmeria.Phoenix.BusinessLogic.Utility.BondingPreservationInformation;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// The attribute exports the class under the name "HalAccessFacade" and under the twelve
    /// interface types listed, with IsSingleton set. Adding a manager interface means adding a
    /// matching instance parameter, strategy parameter, field, Set...Provider method and forwarding
    /// region, following the same pattern as the existing twelve.
    /// </summary>
    [Export(
        "HalAccessFacade",
        new Type[] {
        typeof(ICoreDumpManager),
        typeof(IDeviceUpdateManager),
        typeof(IDeviceSimulationManager),
        typeof(IFeedbackPathAnalyzerManager),
        typeof(IFittingManager),
        typeof(IHIConnectionManager),
        typeof(IInSituAudiometryManager),
        typeof(IMediumDetectionManager),
        typeof(IUtilityManager),
        typeof(IWriteImageManager),
        typeof(IGenericActionManager),
        typeof(IDeviceDataUpdateManager)
        },
        IsSingleton = true)]
    class HalAccessFacade : IHalAccessFacade
    {
        // There is one strategy per manager interface. Being readonly, the field always refers to
        // the same strategy object, while the back end inside it can still be replaced through
        // SetProvider. The fields are internal, so other code in the same assembly can reach the
        // strategies directly.
        internal readonly IProviderStrategy<ICoreDumpManager> coreDumpManagerProvider;
        internal readonly IProviderStrategy<IDeviceUpdateManager> deviceUpdateManagerProvider;
        internal readonly IProviderStrategy<IDeviceSimulationManager> deviceSimulationManagerProvider;
        internal readonly IProviderStrategy<IFeedbackPathAnalyzerManager> feedbackPathAnalyzerManagerProvider;
        internal readonly IProviderStrategy<IFittingManager> fittingManagerProvider;
        internal readonly IProviderStrategy<IHIConnectionManager> hiConnectionManagerProvider;
        internal readonly IProviderStrategy<IInSituAudiometryManager> inSituAudiometryManagerProvider;
        internal readonly IProviderStrategy<IMediumDetectionManager> mediumDetectionManagerProvider;
        internal readonly IProviderStrategy<IUtilityManager> utilityManagerProvider;
        internal readonly IProviderStrategy<IWriteImageManager> writeImageManagerProvider;
        internal readonly IProviderStrategy<IGenericActionManager> genericActionManagerProvider;
        internal readonly IProviderStrategy<IDeviceDataUpdateManager> deviceDataUpdateManagerProvider;

        // The constructor takes twelve back-end instances, each requested with
        // Instance("HalManagerAdapter"), followed by twelve strategies in the same interface
        // order. The instances are used only to seed the strategies; the facade keeps no field of
        // its own for them.
        [ImportingConstructor]
        public HalAccessFacade(
            [Instance("HalManagerAdapter")]
            ICoreDumpManager coreDumpManager,
            [Instance("HalManagerAdapter")]
            IDeviceUpdateManager deviceUpdateManager,
            [Instance("HalManagerAdapter")]
            IDeviceSimulationManager deviceSimulationManager,
            [Instance("HalManagerAdapter")]
            IFeedbackPathAnalyzerManager feedbackPathAnalyzerManager,
            [Instance("HalManagerAdapter")]
            IFittingManager fittingManager,
            [Instance("HalManagerAdapter")]
            IHIConnectionManager hiConnectionManager,
            [Instance("HalManagerAdapter")]
            IInSituAudiometryManager inSituAudiometryManager,
            [Instance("HalManagerAdapter")]
            IMediumDetectionManager mediumDetectionManager,
            [Instance("HalManagerAdapter")]
            IUtilityManager utilityManager,
            [Instance("HalManagerAdapter")]
            IWriteImageManager writeImageManager,
            [Instance("HalManagerAdapter")]
            IGenericActionManager genericActionManager,
            [Instance("HalManagerAdapter")]
            IDeviceDataUpdateManager deviceDataUpdateManager,
            IProviderStrategy<ICoreDumpManager> coreDumpManagerProviderStrategy,
            IProviderStrategy<IDeviceUpdateManager> deviceUpdateManagerProviderStrategy,
            IProviderStrategy<IDeviceSimulationManager> deviceSimulationManagerProviderStrategy,
            IProviderStrategy<IFeedbackPathAnalyzerManager> feedbackPathAnalyzerManagerProviderStrategy,
            IProviderStrategy<IFittingManager> fittingManagerProviderStrategy,
            IProviderStrategy<IHIConnectionManager> hiConnectionManagerProviderStrategy,
            IProviderStrategy<IInSituAudiometryManager> inSituAudiometryManagerProviderStrategy,
            IProviderStrategy<IMediumDetectionManager> mediumDetectionManagerProviderStrategy,
            IProviderStrategy<IUtilityManager> utilityManagerProviderStrategy,
            IProviderStrategy<IWriteImageManager> writeImageManagerProviderStrategy,
            IProviderStrategy<IGenericActionManager> genericActionManagerProviderStrategy,
            IProviderStrategy<IDeviceDataUpdateManager> deviceDataUpdateManagerStrategy
            )
        {
            // The strategies must be stored first because each Set...Provider call below
            // dereferences its field. Seeding before these assignments would hit a null field and
            // throw NullReferenceException.
            this.coreDumpManagerProvider = coreDumpManagerProviderStrategy;
            this.deviceUpdateManagerProvider = deviceUpdateManagerProviderStrategy;
            this.deviceSimulationManagerProvider = deviceSimulationManagerProviderStrategy;
            this.feedbackPathAnalyzerManagerProvider = feedbackPathAnalyzerManagerProviderStrategy;
            this.fittingManagerProvider = fittingManagerProviderStrategy;
            this.hiConnectionManagerProvider = hiConnectionManagerProviderStrategy;
            this.inSituAudiometryManagerProvider = inSituAudiometryManagerProviderStrategy;
            this.mediumDetectionManagerProvider = mediumDetectionManagerProviderStrategy;
            this.utilityManagerProvider = utilityManagerProviderStrategy;
            this.writeImageManagerProvider = writeImageManagerProviderStrategy;
            this.genericActionManagerProvider = genericActionManagerProviderStrategy;
            this.deviceDataUpdateManagerProvider = deviceDataUpdateManagerStrategy;

            // Seeds every strategy with its injected back end, in the same order as the interface
            // list, so each forwarding member has a back end to reach through Provider from the
            // start.
            SetCoreDumpManagerProvider(coreDumpManager);
            SetDeviceUpdateManagerProvider(deviceUpdateManager);
            SetDeviceSimulationManagerProvider(deviceSimulationManager);
            SetFeedbackPathAnalyzerManagerProvider(feedbackPathAnalyzerManager);
            SetFittingManagerProvider(fittingManager);
            SetHIConnectionManagerProvider(hiConnectionManager);
            SetInSituAudiometryManagerProvider(inSituAudiometryManager);
            SetMediumDetectionManagerProvider(mediumDetectionManager);
            SetUtilityManagerProvider(utilityManager);
            SetWriteImageManagerProvider(writeImageManager);
            SetGenericActionManagerProvider(genericActionManager);
            SetDeviceDataUpdateManagerProvider(deviceDataUpdateManager);
        }

        // Each Set...Provider method replaces the back end for one interface only and leaves the
        // other eleven strategies untouched. Because they are public, code outside construction
        // can put another implementation in place at run time. The facade does no null or type
        // check here; what happens with null is up to the strategy's SetProvider.
        public void SetDeviceDataUpdateManagerProvider(IDeviceDataUpdateManager deviceDataUpdateManager) => deviceDataUpdateManagerProvider.SetProvider(deviceDataUpdateManager);

        public void SetCoreDumpManagerProvider(ICoreDumpManager coreDumpManager) => coreDumpManagerProvider.SetProvider(coreDumpManager);

        public void SetDeviceSimulationManagerProvider(IDeviceSimulationManager deviceSimulationManager) => deviceSimulationManagerProvider.SetProvider(deviceSimulationManager);

        public void SetDeviceUpdateManagerProvider(IDeviceUpdateManager deviceUpdateManager) => deviceUpdateManagerProvider.SetProvider(deviceUpdateManager);

        public void SetFeedbackPathAnalyzerManagerProvider(IFeedbackPathAnalyzerManager feedbackPathAnalyzerManager) => feedbackPathAnalyzerManagerProvider.SetProvider(feedbackPathAnalyzerManager);

        public void SetFittingManagerProvider(IFittingManager fittingManager) => fittingManagerProvider.SetProvider(fittingManager);

        public void SetHIConnectionManagerProvider(IHIConnectionManager hiConnectionManager) => hiConnectionManagerProvider.SetProvider(hiConnectionManager);

        public void SetInSituAudiometryManagerProvider(IInSituAudiometryManager inSituAudiometryManager) => inSituAudiometryManagerProvider.SetProvider(inSituAudiometryManager);

        public void SetMediumDetectionManagerProvider(IMediumDetectionManager mediumDetectionManager) => mediumDetectionManagerProvider.SetProvider(mediumDetectionManager);

        public void SetUtilityManagerProvider(IUtilityManager utilityManager) => utilityManagerProvider.SetProvider(utilityManager);

        public void SetWriteImageManagerProvider(IWriteImageManager writeImageManager) => writeImageManagerProvider.SetProvider(writeImageManager);

        public void SetGenericActionManagerProvider(IGenericActionManager genericActionManager) => genericActionManagerProvider.SetProvider(genericActionManager);

        #region IFeedbackPathAnalyzerManager
        // The returned Task is the provider's own Task, not wrapped in an async method. An
        // exception thrown before the provider hands back its Task, or a null Provider, therefore
        // surfaces synchronously at the call site rather than inside the Task.
        public Task StartAsync(string sessionId, AnalyzerSettings[] settings, IFeedbackPathAnalyzerCallbacks callbacks) => feedbackPathAnalyzerManagerProvider.Provider.StartAsync(sessionId, settings, callbacks);
        public Task StopAsync(string sessionId) => feedbackPathAnalyzerManagerProvider.Provider.StopAsync(sessionId);
        // Implemented explicitly because IInSituAudiometryManager declares a member with the same
        // name and parameters. The interface the caller holds decides which provider answers:
        // through IFeedbackPathAnalyzerManager it reaches the feedback-path analyzer provider. A
        // HalAccessFacade reference must be cast to the interface before this can be called.
        Task<double> IFeedbackPathAnalyzerManager.GetBackgroundNoiseLevelAsync(string sessionId, string port) => feedbackPathAnalyzerManagerProvider.Provider.GetBackgroundNoiseLevelAsync(sessionId, port);
        // ports is a params array, so a call with two port variables reaches the provider as one
        // two-element array. A call with no ports passes an empty array, not null.
        public Task<Dictionary<string, string>> GetFeedbackRiskIndicationAsync(string sessionId, params string[] ports) => feedbackPathAnalyzerManagerProvider.Provider.GetFeedbackRiskIndicationAsync(sessionId, ports);

        #endregion

        #region IFittingManager

        public Task SetHiidDataAsync(string sessionId, string port, HiidData hiidData) => fittingManagerProvider.Provider.SetHiidDataAsync(sessionId, port, hiidData);
        public Task<HiidData> GetHiidDataAsync(string sessionId, string port, IReadOnlyCollection<string> hiidPropertyNames) => fittingManagerProvider.Provider.GetHiidDataAsync(sessionId, port, hiidPropertyNames);
        // The default None applies only when the call is bound to a HalAccessFacade reference. C#
        // takes default argument values from the declaration the compiler binds to, so a caller
        // holding IFittingManager gets that interface's default instead. Keeping both defaults
        // equal avoids behaviour that changes with the reference type.
        public Task SetDeviceDataAsync(string sessionId, string port, DeviceData data, SetDeviceDataPersistanceOption persistanceOption = SetDeviceDataPersistanceOption.None) => fittingManagerProvider.Provider.SetDeviceDataAsync(sessionId, port, data, persistanceOption);
        // scopes defaults to null and is passed on as given, so the provider decides what a null
        // scope list means; retrievalOption likewise passes through unchanged.
        public Task<DeviceData> GetDeviceDataAsync(string sessionId, string port, IReadOnlyDictionary<string, object> hipcConfiguration, string[] scopes = null, DeviceDataRetrievalOption retrievalOption = DeviceDataRetrievalOption.None) => fittingManagerProvider.Provider.GetDeviceDataAsync(sessionId, port, hipcConfiguration, scopes, retrievalOption);
        public Task<LoggedUsageData> GetLoggedUsageDataAsync(string sessionId, string port) => fittingManagerProvider.Provider.GetLoggedUsageDataAsync(sessionId, port);
        public Task<LoggedVCData> GetAllLoggedVCDataAsync(string sessionId, string port) => fittingManagerProvider.Provider.GetAllLoggedVCDataAsync(sessionId, port);
        public Task<AdaptationProgressData> GetAutoAdaptationCounterAsync(string sessionId, string port) => fittingManagerProvider.Provider.GetAutoAdaptationCounterAsync(sessionId, port);
        // This call is synchronous: the string comes straight from the fitting provider on the
        // caller's thread, with no Task involved.
        public string TransformDeviceDataToRuntimeEffects(DeviceData data) => fittingManagerProvider.Provider.TransformDeviceDataToRuntimeEffects(data);

        // Unlike SetDeviceDataAsync, the persistance option here has no default, so every caller
        // must supply it.
        public Task FlushDeviceDataAsync(string sessionId,
            string port,
            FlushDeviceDataPersistanceOption persistanceOption) =>
                    fittingManagerProvider.Provider.FlushDeviceDataAsync(sessionId, port, persistanceOption);
        public Task<string> GetProgramAsync(string sessionId, string port) => fittingManagerProvider.Provider.GetProgramAsync(sessionId, port);
        public Task SetProgramAsync(string sessionId, string port, string program) => fittingManagerProvider.Provider.SetProgramAsync(sessionId, port, program);
        // These are two overloads, with and without a list of end-user setting names. Each
        // forwards to the provider overload with the same parameters, so the facade adds no
        // meaning of its own to the name-less form.
        public Task ClearEndUserSettingsAsync(string sessionId, string port, string[] eusNames) => fittingManagerProvider.Provider.ClearEndUserSettingsAsync(sessionId, port, eusNames);
        public Task ClearEndUserSettingsAsync(string sessionId, string port) => fittingManagerProvider.Provider.ClearEndUserSettingsAsync(sessionId, port);

        #endregion

        #region IGenericActionManager

        // Generic actions take a medium session id rather than a plain session id; the facade
        // passes it through without any translation.
        public Task<IGenericActionResponse> InvokeActionAsync(
           string mediumSessionId,
           string port,
           IGenericAction action)
       => genericActionManagerProvider.Provider.InvokeActionAsync(mediumSessionId, port, action);

        // actions is params, so several actions can be listed inline and reach the provider as one
        // array. The response array is returned exactly as the provider builds it.
        public Task<IGenericActionResponse[]> InvokeActionsAsync(
            string mediumSessionId,
            string port,
            params IGenericAction[] actions)
        => genericActionManagerProvider.Provider.InvokeActionsAsync(mediumSessionId, port, actions);

        #endregion

        #region IHIConnectionManager

        // The two DetectAsync overloads differ only by knownBlePorts. A call with just sessionId
        // and callbacks binds to this first overload, with scanMode taking the facade's FullScan
        // default.
        public Task DetectAsync(
            string sessionId,
            IDetectionCallbacks callbacks,
            InstrumentScanMode scanMode = InstrumentScanMode.FullScan) => hiConnectionManagerProvider.Provider.DetectAsync(sessionId, callbacks, scanMode);
        // knownBlePorts goes to the provider unchanged, including when it is null; the facade does
        // not filter or validate port names.
        public Task DetectAsync(
            string sessionId,
            IDetectionCallbacks callbacks,
            string[] knownBlePorts,
            InstrumentScanMode scanMode = InstrumentScanMode.FullScan) => hiConnectionManagerProvider.Provider.DetectAsync(sessionId, callbacks, knownBlePorts, scanMode);
        public Task AbortAsync(string sessionId) => hiConnectionManagerProvider.Provider.AbortAsync(sessionId);
        public Task PlaySideRecognitionBeepsAsync(string sessionId, string port, int volume) => hiConnectionManagerProvider.Provider.PlaySideRecognitionBeepsAsync(sessionId, port, volume);
        // CreateSession is synchronous while CloseSessionAsync returns a Task. The facade neither
        // records created sessions nor checks that one exists before forwarding later calls that
        // use the same sessionId.
        public void CreateSession(string sessionId, SessionInfo sessionInfo) => hiConnectionManagerProvider.Provider.CreateSession(sessionId, sessionInfo);
        public Task CloseSessionAsync(string sessionId) => hiConnectionManagerProvider.Provider.CloseSessionAsync(sessionId);
        // The provider's bool result is returned unchanged; the facade attaches no handling to a
        // false result.
        public Task<bool> AssignMediumAsync(string sessionId, IDetectionCallbacks callbacks, string connectionString) => hiConnectionManagerProvider.Provider.AssignMediumAsync(sessionId, callbacks, connectionString);
        public Task AbortAssignMediumAsync(string sessionId) => hiConnectionManagerProvider.Provider.AbortAssignMediumAsync(sessionId);
        public Task ConnectAsync(string sessionId, string port, string serialNumber, ConnectionOption connectionOption = ConnectionOption.None) => hiConnectionManagerProvider.Provider.ConnectAsync(sessionId, port, serialNumber, connectionOption);
        public Task CloseAsync(string sessionId, string port) => hiConnectionManagerProvider.Provider.CloseAsync(sessionId, port);
        // As with ConnectAsync's connectionOption, the None default applies only to callers
        // holding a HalAccessFacade reference.
        public Task DisconnectAsync(string sessionId, string port, DisconnectOption disconnectOption = DisconnectOption.None) => hiConnectionManagerProvider.Provider.DisconnectAsync(sessionId, port, disconnectOption);
        public Task<HeartbeatResult> HeartbeatAsync(string sessionId, string port) => hiConnectionManagerProvider.Provider.HeartbeatAsync(sessionId, port);
        public Task<int> GetRssiAsync(string sessionId, string port) => hiConnectionManagerProvider.Provider.GetRssiAsync(sessionId, port);
        // The facade keeps no subscriber list. A Subscribe made before the HI-connection provider
        // is swapped stays with the earlier provider, while an Unsubscribe made after the swap
        // goes to the new one.
        public void Subscribe(string sessionId, IHIConnectionCallbacks callbacks) => hiConnectionManagerProvider.Provider.Subscribe(sessionId, callbacks);
        public void Unsubscribe(string sessionId, IHIConnectionCallbacks callbacks) => hiConnectionManagerProvider.Provider.Unsubscribe(sessionId, callbacks);
        public Task PerformBondingAsync(string sessionId, string port) => hiConnectionManagerProvider.Provider.PerformBondingAsync(sessionId, port);
        // The DetectCommand passed in and the one returned are both handled only by the provider;
        // the facade neither inspects nor alters either.
        public Task<DetectCommand> ExecuteDetectCommandAsync(string sessionId, string port, DetectCommand detectCommand) => hiConnectionManagerProvider.Provider.ExecuteDetectCommandAsync(sessionId, port, detectCommand);
        public Task<DetectCatalog> GetCompatibleDetectCatalogAsync(string sessionId, string port) => hiConnectionManagerProvider.Provider.GetCompatibleDetectCatalogAsync(sessionId, port);
        // The builder object comes from whichever HI-connection provider is current at the moment
        // of the call.
        public Task<IDetectCommandBuilder> CreateDetectCommandBuilderAsync(string sessionId, string port) => hiConnectionManagerProvider.Provider.CreateDetectCommandBuilderAsync(sessionId, port);
        public Task<BondedDeviceInfo[]> GetBondedStreamingDevicesAsync(string sessionId, string port) => hiConnectionManagerProvider.Provider.GetBondedStreamingDevicesAsync(sessionId, port);
        // deviceHandle is passed through as a plain int with no range check here.
        public Task RemoveBondedStreamingDeviceAsync(string sessionId, string port, int deviceHandle) => hiConnectionManagerProvider.Provider.RemoveBondedStreamingDeviceAsync(sessionId, port, deviceHandle);

        #endregion

        #region IInSituAudiometryManager

        // Activation state is not held by the facade. Deactivate and the tone calls reach
        // whichever audiometry provider is current when they run, which is not necessarily the one
        // that handled ActivateAsync.
        public Task ActivateAsync(string sessionId, string port, IInSituAudiometryCallbacks callbacks) => inSituAudiometryManagerProvider.Provider.ActivateAsync(sessionId, port, callbacks);
        public Task DeactivateAsync(string sessionId, string port) => inSituAudiometryManagerProvider.Provider.DeactivateAsync(sessionId, port);
        // This is the explicit twin of the feedback-path analyzer's GetBackgroundNoiseLevelAsync;
        // the caller must hold an IInSituAudiometryManager reference to reach the audiometry
        // provider.
        Task<double> IInSituAudiometryManager.GetBackgroundNoiseLevelAsync(string sessionId, string port) => inSituAudiometryManagerProvider.Provider.GetBackgroundNoiseLevelAsync(sessionId, port);
        // signalLevel and frequency are doubles passed unchanged to the provider; the facade
        // checks no range or unit for them.
        public Task StartPureToneAsync(string sessionId, string port, double signalLevel, double frequency) => inSituAudiometryManagerProvider.Provider.StartPureToneAsync(sessionId, port, signalLevel, frequency);
        public Task StartPulsedTonesAsync(string sessionId, string port, double signalLevel, double frequency) => inSituAudiometryManagerProvider.Provider.StartPulsedTonesAsync(sessionId, port, signalLevel, frequency);
        public Task StartSinglePulsedToneAsync(string sessionId, string port, double signalLevel, double frequency) => inSituAudiometryManagerProvider.Provider.StartSinglePulsedToneAsync(sessionId, port, signalLevel, frequency);
        public Task StopTonesAsync(string sessionId, string port) => inSituAudiometryManagerProvider.Provider.StopTonesAsync(sessionId, port);
        public Task StartTalkOverAsync(string sessionId, string port) => inSituAudiometryManagerProvider.Provider.StartTalkOverAsync(sessionId, port);
        public Task StopTalkOverAsync(string sessionId, string port) => inSituAudiometryManagerProvider.Provider.StopTalkOverAsync(sessionId, port);

        #endregion

        #region IMediumDetectionManager

        // mediums is a params array, so with no medium names given, the provider receives an empty
        // array. The scan method and callbacks go through unchanged.
        public Task DetectMediumsAsync(string sessionId, IMediumDetectionCallbacks detectionCallbacks, DetectionScanMethod detectionScanMethod, params string[] mediums) =>  mediumDetectionManagerProvider.Provider.DetectMediumsAsync( sessionId, detectionCallbacks, detectionScanMethod, mediums);
        public Task AbortDetectionAsync(string sessionId) => mediumDetectionManagerProvider.Provider.AbortDetectionAsync(sessionId);
        public Task UpgradeMediumAsync(string sessionId, IMediumUpgradeCallbacks upgradeCallbacks, ProgrammingMedium programmingMedium) => mediumDetectionManagerProvider.Provider.UpgradeMediumAsync(sessionId, upgradeCallbacks, programmingMedium);
        // Start and stop of monitoring are synchronous and keyed only by sessionId. As with
        // Subscribe, a provider swap between the two sends the stop to a different object than the
        // start.
        public void StartMonitoringAvailableMediums(string sessionId, IMediumAvailabilityCallbacks availabilityCallback) => mediumDetectionManagerProvider.Provider.StartMonitoringAvailableMediums(sessionId, availabilityCallback);
        public void StopMonitoringAvailableMediums(string sessionId) => mediumDetectionManagerProvider.Provider.StopMonitoringAvailableMediums(sessionId);
        // Only the current medium-detection back end is disposed here; the other eleven providers
        // are not touched. The explicit cast requires that back end to implement IDisposable,
        // otherwise it throws InvalidCastException, and a null provider gives
        // NullReferenceException.
        public void Dispose() => ((IDisposable)mediumDetectionManagerProvider.Provider).Dispose();

        #endregion

        #region IUtilityManager

        // Beep demonstration start and stop are separate calls keyed by session and port;
        // indicatorName is passed to the provider as given.
        public Task StartBeepsDemonstrationAsync(string sessionId, string port, string indicatorName) => utilityManagerProvider.Provider.StartBeepsDemonstrationAsync(sessionId, port, indicatorName);
        public Task StopBeepsDemonstrationAsync(string sessionId, string port) => utilityManagerProvider.Provider.StopBeepsDemonstrationAsync(sessionId, port);

        // Although the name has no Async suffix, this method still returns the provider's Task,
        // and the caller has to await it to observe completion or errors, as with the rest.
        public Task StartVisualIndicatorDemonstration(string sessionId, string port, string indicatorName) => utilityManagerProvider.Provider.StartVisualIndicatorDemonstration(sessionId, port, indicatorName);

        public Task StopVisualIndicatorDemonstration(string sessionId, string port) => utilityManagerProvider.Provider.StopVisualIndicatorDemonstration(sessionId, port);
        public Task<BondingList> GetBondingListAsync(string sessionId, string port) => utilityManagerProvider.Provider.GetBondingListAsync(sessionId, port);
        // bondingIndex is passed through as a plain int; the facade does no range check against
        // any bonding list.
        public Task DeleteBondingAsync(string sessionId, string port, int bondingIndex) => utilityManagerProvider.Provider.DeleteBondingAsync(sessionId, port, bondingIndex);
        // BondingPreservationInformation is the Utility-namespace type named by the using alias at
        // the top. The same type is both the backup result and the restore input, so a value from
        // BackupBondingListAsync can be handed straight to RestoreBondingListAsync.
        public Task<BondingPreservationInformation> BackupBondingListAsync(string sessionId, string port) => utilityManagerProvider.Provider.BackupBondingListAsync(sessionId, port);
        public Task<bool> RestoreBondingListAsync(string sessionId, string port, BondingPreservationInformation preservationInformation) => utilityManagerProvider.Provider.RestoreBondingListAsync(sessionId, port, preservationInformation);
        // The battery level arrives as an int from the provider, with no scaling or clamping by
        // the facade.
        public Task<int> GetBatteryLevelAsync(string sessionId, string port) => utilityManagerProvider.Provider.GetBatteryLevelAsync(sessionId, port);
        public Task<BatteryLifespan> GetBatteryLifespanAsync(string sessionId, string port) => utilityManagerProvider.Provider.GetBatteryLifespanAsync(sessionId, port);
        public Task<string> ResetBatteryLifespanAsync(string sessionId, string port) => utilityManagerProvider.Provider.ResetBatteryLifespanAsync(sessionId, port);
        // Plain mute and tinnitus mute are set by separate calls; of the two, only the tinnitus
        // state has a matching query here, IsTinnitusMutedAsync.
        public Task SetMuteStateAsync(string sessionId, string port, bool mute) => utilityManagerProvider.Provider.SetMuteStateAsync(sessionId, port, mute);
        public Task SetTinnitusMuteStateAsync(string sessionId, string port, bool mute) => utilityManagerProvider.Provider.SetTinnitusMuteStateAsync(sessionId, port, mute);
        public Task<bool> IsTinnitusMutedAsync(string sessionId, string port) => utilityManagerProvider.Provider.IsTinnitusMutedAsync(sessionId, port);

        #endregion

        #region IWriteImageManager

        // This is the only IWriteImageManager member. Because Provider is read when the call
        // starts, a provider swap during a running write does not redirect that write.
        public Task WriteImageAsync(string sessionId, string port, UpdatePackage package, IWriteImageCallbacks callbacks) => writeImageManagerProvider.Provider.WriteImageAsync(sessionId, port, package, callbacks);

        #endregion

        #region ICoreDumpManager

        // Core dump members mix synchronous conversions with asynchronous device reads; the
        // synchronous ones block the caller until the provider returns. indented defaults to false
        // for facade-typed callers.
        public string ConvertToJson(HiidData hiidData, bool indented = false) => coreDumpManagerProvider.Provider.ConvertToJson(hiidData, indented);
        // coreDumpIds is params, so calling with no ids passes an empty int array to the provider.
        public Task<RawCoreDump[]> GetCoreDumpDataAsync(string sessionId, string port, params int[] coreDumpIds) => coreDumpManagerProvider.Provider.GetCoreDumpDataAsync(sessionId, port, coreDumpIds);
        public Task<CoreDumpMetadata> GetCoreDumpInfoAsync(string sessionId, string port) => coreDumpManagerProvider.Provider.GetCoreDumpInfoAsync(sessionId, port);
        public int GetEsPlatformTargetUid(string sessionId, string port) => coreDumpManagerProvider.Provider.GetEsPlatformTargetUid(sessionId, port);
        public string GetHiidDataAsJson(string sessionId, string port) => coreDumpManagerProvider.Provider.GetHiidDataAsJson(sessionId, port);
        // The named tuple of translated JSON and warnings is returned exactly as the provider
        // builds it. The defaults UnitAndValue and false apply only to calls bound to the facade
        // type.
        public (string translatedCoreDumpJson, string translatedCoreDumpWarnings) TranslateCoreDump(string hiidJson, int esPlatformTargetUid, byte[] coreDumpData, ValueFormat valueFormat = ValueFormat.UnitAndValue, bool indented = false) => coreDumpManagerProvider.Provider.TranslateCoreDump(hiidJson, esPlatformTargetUid, coreDumpData, valueFormat, indented);
        // The hiidData array reference is handed over as is, and the facade makes no copy of its
        // own.
        public string TranslateHiidData(Version hiidVersion, int esPlatformTargetUid, byte[] hiidData, bool indented = false) => coreDumpManagerProvider.Provider.TranslateHiidData(hiidVersion, esPlatformTargetUid, hiidData, indented);

        #endregion

        #region IDeviceDataUpdateManager

        // The update token and package pass unchanged to the device-data-update provider; the
        // facade does not match the token against any earlier call.
        public Task ApplyDeviceDataUpdatePackageAsync(string mediumSessionId, string port, Guid updateToken, DeviceDataUpdatePackage package, IDeviceDataUpdateCallbacks callbacks) => deviceDataUpdateManagerProvider.Provider.ApplyDeviceDataUpdatePackageAsync(mediumSessionId, port, updateToken, package, callbacks);
        public Task<int> GetKeyIdAsync(string mediumSessionId, string port) => deviceDataUpdateManagerProvider.Provider.GetKeyIdAsync(mediumSessionId, port);
        // The read-only dictionary for the chosen PackageCategory is returned as the provider
        // supplies it.
        public Task<IReadOnlyDictionary<string, object>> GetCurrentDeviceDataUpdatePackageAsync(string mediumSessionId, string port, PackageCategory packageCategory) => deviceDataUpdateManagerProvider.Provider.GetCurrentDeviceDataUpdatePackageAsync(mediumSessionId, port, packageCategory);
        public Task<DeviceDataUpdateStatusInformation> GetDeviceDataUpdateStatusAsync(string mediumSessionId, string port) => deviceDataUpdateManagerProvider.Provider.GetDeviceDataUpdateStatusAsync(mediumSessionId, port);

        #endregion

        #region IDeviceSimulationManager

        // Simulation members are synchronous and take a program name with DeviceData. They forward
        // to the current simulation provider and return its spectra or arrays unchanged.
        public SpectrumWithUnit[] SimulateAcousticInputs(Inlets[] inlets, SpectrumSignalType signalType, string program, DeviceData deviceData) => deviceSimulationManagerProvider.Provider.SimulateAcousticInputs(inlets, signalType, program, deviceData);
        // The jagged double array comes straight from the provider; the facade does not check that
        // its shape matches frequencies.
        public double[][] SimulateSoftGain(double[] frequencies, string program, DeviceData deviceData) => deviceSimulationManagerProvider.Provider.SimulateSoftGain(frequencies, program, deviceData);
        // telecoilInputs is a three-level jagged array passed as a single reference; its layout is
        // interpreted only by the provider.
        public SpectrumWithUnit[] SimulateTelecoil(double[][][] telecoilInputs, SpectrumSignalType signalType, string program, DeviceData deviceData) => deviceSimulationManagerProvider.Provider.SimulateTelecoil(telecoilInputs, signalType, program, deviceData);
        public SpectrumWithUnit SimulateTinnitus(double[] frequencies, string program, DeviceData deviceData) => deviceSimulationManagerProvider.Provider.SimulateTinnitus(frequencies, program, deviceData);
        // This is the multi-program counterpart of SimulateTinnitus: it takes an array of program
        // names instead of one and returns an array of spectra instead of a single one.
        public SpectrumWithUnit[] SimulateTinnitusForSelectedPrograms(double[] frequencies, string[] programs, DeviceData deviceData) => deviceSimulationManagerProvider.Provider.SimulateTinnitusForSelectedPrograms(frequencies, programs, deviceData);
        public SpectrumWithUnit[] SimulateZeroAcousticInputs(double[] frequencies, string program, DeviceData deviceData) => deviceSimulationManagerProvider.Provider.SimulateZeroAcousticInputs(frequencies, program, deviceData);

        #endregion

        #region IDeviceUpdateManager

        // The three update-session members share a medium session id and Guid token and forward
        // them unchanged. The facade stores no session state and checks no call order, so the
        // sequencing of begin, apply and end is left to the provider.
        public Task ApplyUpdateAsync(string mediumSessionId, string port, Guid token, CombinedUpdatePackage updatePackage) => deviceUpdateManagerProvider.Provider.ApplyUpdateAsync(mediumSessionId, port, token, updatePackage);
        public Task BeginUpdateSessionAsync(string mediumSessionId, string port, Guid token, string serialNumber, IDeviceUpdateCallbacks callbacks) => deviceUpdateManagerProvider.Provider.BeginUpdateSessionAsync(mediumSessionId, port, token, serialNumber, callbacks);
        // keepSopiSession is passed through as a plain bool; its effect is decided by the
        // provider.
        public Task EndUpdateSessionAsync(string mediumSessionId, string port, Guid token, bool keepSopiSession) => deviceUpdateManagerProvider.Provider.EndUpdateSessionAsync(mediumSessionId, port, token, keepSopiSession);

        #endregion
    }
}

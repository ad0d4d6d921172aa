/*
 * Serves demo-flex hearing instruments: it decides whether an instrument is a demo unit, lists the
 * price points it may be switched to, asks an upgrade controller for matching packages, and reads
 * or sets the trial period. An instrument is found in one of two ways. One is a fitting session id
 * plus side, resolved through the instrument selection in session storage. The other is a session
 * id plus serial number, resolved through the detected instruments of a medium connection.
 * Long-running operations report back through notification callbacks built per session and side
 * rather than through return values. Device calls to the demo-flex service block on their async
 * results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DemoFlex
{
    [Export("Implementation", typeof(IDemoFlexManager), IsSingleton = true)]
    internal partial class DemoFlexManager: IDemoFlexManager, ILoggable
    {
        private readonly IUpgradeControllerFactory upgradeControllerFactory;
        private readonly IUpgraderConfiguration upgraderConfiguration;
        private readonly IUpdatePackageCacheSupport updatePackageCacheSupport;
        /// <summary>
        /// Invoked with a session id and side to get the callback target; every early exit below
        /// uses it to send an empty or failure result, so the caller always hears back on those
        /// paths.
        /// </summary>
        private readonly NotificationCallbacks.Factory notificationCallbacksFactory;
        private readonly IQueryHipcModel queryHipcModel;
        private readonly IActionQueue actionQueue;
        private readonly ISessionStorage sessionStorage;
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        private readonly IDemoFlexService demoFlexService;
        /// <summary>
        /// Lazy, so the technology level service is resolved only when tech-level descriptions are
        /// first filled in.
        /// </summary>
        private readonly Lazy<ITechnologyLevelService> technologyLevelService;

        [ImportingConstructor]
        public DemoFlexManager(
            IUpgradeControllerFactory upgradeControllerFactory,
            IUpgraderConfiguration upgraderConfiguration,
            IUpdatePackageCacheSupport updatePackageCacheSupport,
            NotificationCallbacks.Factory notificationCallbacksFactory,
            IQueryHipcModel queryHipcModel,
            IActionQueue actionQueue,
            ISessionStorage sessionStorage,
            IMediumConnectionStorage mediumConnectionStorage, 
            IDemoFlexService demoFlexService,
            Lazy<ITechnologyLevelService> technologyLevelService,
            [Instance(IsOptional = true)] Lazy<ILogging<DemoFlexManager>> logging = null
        ) {
            this.upgradeControllerFactory = upgradeControllerFactory;
            this.upgraderConfiguration = upgraderConfiguration;
            this.updatePackageCacheSupport = updatePackageCacheSupport;
            this.notificationCallbacksFactory = notificationCallbacksFactory;
            this.queryHipcModel = queryHipcModel;
            this.actionQueue = actionQueue;
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.demoFlexService = demoFlexService;
            this.technologyLevelService = technologyLevelService;
            // Logging stays null when no logging instance is supplied, which is why direct uses
            // below go through the null-conditional operator.
            this.Logging = logging?.Value;
        }

        #region ILogging

        public ILogging Logging { get; }

        #endregion

        /// <summary>
        /// Only the boolean is used. The instrument must be a detected complete instrument with
        /// that serial, found once, and flagged as demo-flex. A null serial throws instead of
        /// returning false.
        /// </summary>
        public bool IsDemoFlexInstrument(string sessionId, string serialNumber)
        {
            return TryGetDetectedPhoenixCompleteInstrument(sessionId, serialNumber, out _);
        }

        /// <summary>
        /// True only when the fitting session has a selection on this side and that selection is
        /// flagged as demo-flex.
        /// </summary>
        public bool IsDemoFlexInstrument(string fittingSessionId, Galmeria.Phoenix.StrictSide side) {
            return TryGetInstrumentFromFittingSession(fittingSessionId, side, out _);
        }

        /// <summary>
        /// Reads the counters straight from the instrument, left side first and then right,
        /// blocking on each task in turn. If the session has no medium connection, it returns a new
        /// Sideable with no side set instead of throwing.
        /// </summary>
        public Sideable<int?> GetDemoCounters(string fittingSessionId)
        {
            if (!mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out MediumConnectionSession mediumConnectionSession)) {
                this.Log().Warn($"No medium connection found for {fittingSessionId}");
                return new Sideable<int?>();
            }

            return new Sideable<int?>
            {
                Left = demoFlexService.GetDemoCounter(mediumConnectionSession, Galmeria.Phoenix.StrictSide.Left).Result,
                Right = demoFlexService.GetDemoCounter(mediumConnectionSession, Galmeria.Phoenix.StrictSide.Right).Result,
            };
        }

        /// <summary>
        /// Returns an empty array for unknown sessions, empty sides or non-demo instruments.
        /// Otherwise it keeps the portfolio models listed in the instrument's possible internal
        /// models, stamps each with the instrument's serial and attaches its tech-level features.
        /// </summary>
        public PricePointDetails[] GetAvailablePricePoints(string fittingSessionId, Galmeria.Phoenix.StrictSide side)
        {
            if(!TryGetInstrumentFromFittingSession(fittingSessionId, side, out var instrument)) {
                return Array.Empty<PricePointDetails>();
            }

            var pricePoints = instrument.DemoFlexPossibleInternalModels;
            var pricePointDetails = GetPortfolioPricePoints(pricePoints, instrument.InstrumentKey.ToHearingDeviceConfiguration());
            pricePointDetails.ForEach(ppd => ppd.SerialNumber = instrument.SerialNumber);
            FillTechLevelFeatureDescriptions(pricePointDetails);

            return pricePointDetails;
        }

        public PricePointDetails[] GetAvailablePricePoints(string sessionId, string serialNumber)
        {
            if(!TryGetDetectedPhoenixCompleteInstrument(sessionId, serialNumber, out var instrument)) {
                return Array.Empty<PricePointDetails>();
            }

            var pricePoints = instrument.DemoFlexPossibleInternalModels;
            // HipcConfiguration may be null; the null then flows into GetPortfolioPricePoints,
            // which yields an empty array rather than failing.
            var pricePointDetails = GetPortfolioPricePoints(pricePoints, instrument.HipcConfiguration?.ToHearingDeviceConfiguration());
            pricePointDetails.ForEach(ppd => ppd.SerialNumber = serialNumber);
            FillTechLevelFeatureDescriptions(pricePointDetails);

            return pricePointDetails;
        }

        /// <summary>
        /// Wraps TryGetInstrumentSelection and adds the demo-flex check. The out value can be a
        /// real selection even when false is returned, so callers must check the result first.
        /// </summary>
        private bool TryGetInstrumentFromFittingSession(string fittingSessionId, Galmeria.Phoenix.StrictSide side, out InstrumentSelectionData instrumentSelection) {
            if(!TryGetInstrumentSelection(fittingSessionId, side, out instrumentSelection)) {
                return false;
            }

            if(!instrumentSelection.IsDemoFlexInstrument) {
                this.Log().Debug("instrument is not a demo instrument, call ignored.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves a detected instrument by serial on the medium connection found for the session.
        /// It throws on a null serial or a null detected-instrument list, and returns false when
        /// there is no connection, no match, or the serial appears more than once.
        /// </summary>
        private bool TryGetDetectedPhoenixCompleteInstrument(string sessionId, string serialNumber, out Phoenix.BusinessLogic.DetectedInstruments.PhoenixCompleteInstrument instrument)
        {
            if(serialNumber == null) {
                throw new ArgumentNullException(nameof(serialNumber), "serialNumber cannot be null");
            }

            instrument = null;
            if (!mediumConnectionStorage.TryFindMediumConnectionForRead(sessionId, out var mediumConnectionSession))
            {
                this.Log().Warn($"No medium connection found for {sessionId}");
                return false;
            }

            if(mediumConnectionSession.DetectedInstruments == null) {
                throw new InvalidOperationException("DetectedInstruments is null");
            }

            var instruments = mediumConnectionSession.DetectedInstruments
                .OfType<Phoenix.BusinessLogic.DetectedInstruments.PhoenixCompleteInstrument>()
                .Where(x => x.Serial == serialNumber)
                .ToArray();
            // Every entry already has the requested serial, so this is true only when the same
            // instrument was detected more than once; for example, two entries with the same
            // serial form one group of count 2, and the method returns false.
            if(instruments.GroupBy(i => i.Serial).Any(g => g.Count() > 1)) {
                this.Log().Debug($"There was at least one HI that was detected twice - user needs to re-run detection. /{string.Join("/", instruments.Select(i => i.Serial))}");
                return false;
            }
            // FirstOrDefault gives null when nothing matched, and the null-coalescing test below
            // turns that into a non-demo result.
            instrument = instruments.FirstOrDefault();

            if(!(instrument?.IsDemoFlexInstrument ?? false)) {
                this.Log().Debug("instrument is not a demo instrument, call ignored.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns the filtered price points into details whose InternalInstrumentModel is the HIPC
        /// entity string for the numeric model. The generic model read alongside it is not carried
        /// over. A null configuration gives an empty array.
        /// </summary>
        private PricePointDetails[] GetPortfolioPricePoints(uint[] pricePoints, HearingDeviceConfiguration hearingDeviceConfiguration)
        {
            if(hearingDeviceConfiguration == null) {
                return Array.Empty<PricePointDetails>();
            }

            return GetPricePointsInfo(pricePoints, hearingDeviceConfiguration)
                .Select(ppi => new PricePointDetails
                {
                    InternalInstrumentModel = queryHipcModel
                        .ConvertHiidPropertyToHipcEntity("HIID.EIMProductModelKey.InternalInstrumentModel", ppi.InternalInstrumentModel)
                }).ToArray();
        }

        /// <summary>
        /// Fills in place the TechLevelDetails of each entry, keyed by its InternalInstrumentModel
        /// string, and times the work with a performance sensor. The tech-level collection is
        /// fetched even when the array is empty.
        /// </summary>
        private void FillTechLevelFeatureDescriptions(PricePointDetails[] pricePoints) {
            using (GetPerformanceSensor()) {
                TechnologyLevelDetailsCollection technologyLevelDetails = technologyLevelService.Value.GetTechLevelDetails();

                foreach (PricePointDetails pricePointDetail in pricePoints) {
                    string featureCaseId = pricePointDetail.InternalInstrumentModel;

                    TechnologyLevelDescription description = technologyLevelDetails.GetTechLevel(featureCaseId);

                    // A missing description or property list yields an empty feature list rather
                    // than null. The error is logged only if a logger was injected.
                    if (description?.Properties == null) {
                        Logging?.Error($"Could not find technology level details for {pricePointDetail.InternalInstrumentModel}.");
                        pricePointDetail.TechLevelDetails = new List<TechLevelFeatureDetail>();
                    } else {
                        pricePointDetail.TechLevelDetails = description.Properties.Select(x => new TechLevelFeatureDetail { Name = x.Name, Description = x.Value }).ToList();
                    }
                }
            }
        }

        /// <summary>
        /// Lists the demo-flex instruments available for the configuration, reads each one's
        /// internal and generic model numbers from its HIID properties, and keeps those whose
        /// internal model is among pricePoints. For example, pricePoints {3, 7} and available
        /// models 3 and 5 keep only model 3. The query is deferred, so it runs again each time it
        /// is enumerated.
        /// </summary>
        private IEnumerable<PricePointInfo> GetPricePointsInfo(uint[] pricePoints, HearingDeviceConfiguration hearingDeviceConfiguration)
        {
            return queryHipcModel.GetAvailableDemoFlexInstruments(hearingDeviceConfiguration)
                .Select(x => queryHipcModel.ConvertHearingDeviceConfigurationToHiid(x))
                .Select(x=>new PricePointInfo { InternalInstrumentModel = Convert.ToInt32(x.Properties["HIID.EIMProductModelKey.InternalInstrumentModel"]), GenericModel = Convert.ToInt32(x.Properties["HIID.EIMGenericModelKey.GenericModel"]) })
                .Where(x => pricePoints.Select(pp => Convert.ToInt32(pp)).Contains(x.InternalInstrumentModel));
        }

        /// <summary>
        /// Fitting-session entry point. Results go to fittingSessionIdToNotify. Empty availability
        /// is sent when upgrade calls are disabled for the mode, when the side holds no demo-flex
        /// selection, or when either app version is missing.
        /// </summary>
        public void CheckAvailablePricePointsPackages(string upgradeSessionId, string fittingSessionIdToNotify, Galmeria.Phoenix.StrictSide side, UpdateMode preferredUpdateMode, bool allowDevelopmentPackages, CancellationToken cancellationToken)
        {
            if (upgraderConfiguration.AreFirmwareUpgradeCallsDisabled(preferredUpdateMode))
            {
                this.Log().Debug($"FS is configured not to check for price point packages, call ignored.");
                notificationCallbacksFactory(fittingSessionIdToNotify, side)
                    .NotifyPricePointsAvailable(new PricePointsAvailabilityData().ToXmlString());
                return;
            }

            // Both app versions are required before InstrumentInfo is built from the selection; if
            // either is null, the controller is never called.
            if (!TryGetInstrumentFromFittingSession(fittingSessionIdToNotify, side, out var instrumentSelection) || instrumentSelection.MaintenanceAppVersion == null || instrumentSelection.PrimaryAppVersion == null)
            {
                this.Log().Debug($"error getting instrument in CheckAvailablePricePointsPackages for fittingSession: {fittingSessionIdToNotify}");
                notificationCallbacksFactory(fittingSessionIdToNotify, side)
                    .NotifyPricePointsAvailable(new PricePointsAvailabilityData().ToXmlString());
                return;
            }

            var instrument = InstrumentInfo.FromInstrumentSelecion(instrumentSelection);
            CheckAvailablePricePointsPackages(upgradeSessionId, fittingSessionIdToNotify, instrument, side, preferredUpdateMode, allowDevelopmentPackages, cancellationToken);
        }

        /// <summary>
        /// Serial-number entry point. Here the upgrade session is also the session that gets
        /// notified, so it is passed twice to the shared overload.
        /// </summary>
        public void CheckAvailablePricePointsPackages(string upgradeSessionId, Galmeria.Phoenix.StrictSide side, string serialNumber, UpdateMode preferredUpdateMode, bool allowDevelopmentPackages, CancellationToken cancellationToken)
        {
            if (upgraderConfiguration.AreFirmwareUpgradeCallsDisabled(preferredUpdateMode))
            {
                this.Log().Debug($"FS is configured not to check for price point packages, call ignored.");
                notificationCallbacksFactory(upgradeSessionId, side)
                    .NotifyPricePointsAvailable(new PricePointsAvailabilityData().ToXmlString());
                return;
            }

            if(!TryGetDetectedPhoenixCompleteInstrument(upgradeSessionId, serialNumber, out var phoenixCompleteInstrument)) {
                this.Log().Debug($"error getting detected instrument in CheckAvailablePricePointsPackages for serialNumber: {serialNumber}");
                notificationCallbacksFactory(upgradeSessionId, side)
                    .NotifyPricePointsAvailable(new PricePointsAvailabilityData().ToXmlString());
                return;
            }

            // This is the one early exit that sends no notification; it only logs the error.
            if(phoenixCompleteInstrument.HipcConfiguration == null) {
                this.Log().Error($"HipcConfiguration could not be created. Make sure that ReleasePackageVersion is supported for internal instrument model.");
                return;
            }

            var instrument = InstrumentInfo.FromPhoenixInstrument(phoenixCompleteInstrument);
            CheckAvailablePricePointsPackages(upgradeSessionId, upgradeSessionId, instrument, side, preferredUpdateMode, allowDevelopmentPackages, cancellationToken);
        }

        /// <summary>
        /// Shared last step. It computes the allowed price points from the instrument's
        /// configuration and hands them, materialised as an array, to the wireless upgrade
        /// controller chosen for the instrument and mode, which is then responsible for notifying.
        /// When the factory returns no controller, nothing is done and nothing is notified.
        /// </summary>
        private void CheckAvailablePricePointsPackages(string upgradeSessionId, string fittingSessionIdToNotify, InstrumentInfo instrument, Galmeria.Phoenix.StrictSide side, UpdateMode preferredUpdateMode, bool allowDevelopmentPackages, CancellationToken cancellationToken)
        {
            var pricePoints = instrument.DemoFlexPossibleInternalModels;
            var availablePricePoints = GetPricePointsInfo(pricePoints, instrument.HipcConfiguration.ToHearingDeviceConfiguration());

            var controller = upgradeControllerFactory.GetWirelessUpgradeController(instrument.SupportsWirelessUpgrade, preferredUpdateMode, "Check for available price point packages");

            controller?.CheckAvailablePricePointsPackages(upgradeSessionId, fittingSessionIdToNotify, instrument, availablePricePoints.ToArray(), side, allowDevelopmentPackages, cancellationToken);
        }

        /// <summary>
        /// If the serial does not resolve to a single demo-flex instrument, this reports
        /// NoSuitablePackage through the price-point-applied callback instead of fetching.
        /// </summary>
        public void RetrieveUpdatePackageData(string upgradeSessionId, Galmeria.Phoenix.StrictSide side, string serialNumber, UpdateMode preferredUpdateMode, PricePointDetails pricePoint, CancellationToken cancellationToken)
        {
            if (!TryGetDetectedPhoenixCompleteInstrument(upgradeSessionId, serialNumber, out var phoenixCompleteInstrument)) {
                this.Log().Debug($"error getting detected instrument in RetrieveUpdatePackageData for serialNumber: {serialNumber}");
                notificationCallbacksFactory(upgradeSessionId, side)
                    .NotifyPricePointApplied(new PricePointAppliedResultData { Result = PackageRequestResult.NoSuitablePackage }.ToXmlString());
                return;
            }

            var instrument = InstrumentInfo.FromPhoenixInstrument(phoenixCompleteInstrument);
            RetrieveUpdatePackageData(upgradeSessionId, side, instrument, preferredUpdateMode, pricePoint, cancellationToken);
        }
        
        /// <summary>
        /// Delegates the blob download to the controller for the instrument's wireless support and
        /// mode. A null controller makes this a silent no-op.
        /// </summary>
        private void RetrieveUpdatePackageData(string upgradeSessionId, Galmeria.Phoenix.StrictSide side,  InstrumentInfo instrument, UpdateMode preferredUpdateMode, PricePointDetails pricePoint, CancellationToken cancellationToken)
        {
            var controller = upgradeControllerFactory.GetWirelessUpgradeController(instrument.SupportsWirelessUpgrade, preferredUpdateMode, "Retrieve package blob data");

            controller?.RetrieveUpdatePackageData(upgradeSessionId, side, pricePoint, cancellationToken);
        }

        /// <summary>
        /// The cache is cleared for the upgrade session first, and only then is the fitting session
        /// told the package was removed, so the listener never sees a stale cache.
        /// </summary>
        public void InvalidatePricePointPackageCache(string hiUpgradeSessionId, string fittingSessionId, Galmeria.Phoenix.StrictSide side)
        {
            updatePackageCacheSupport.InvalidateUpdatePackageCache(hiUpgradeSessionId, side);
            notificationCallbacksFactory(fittingSessionId, side).FirmwareUpgradePackageRemoved();
        }

        /// <summary>
        /// Writes the trial period to the instrument and, on success, into the fitting session. The
        /// result is reported as Error for a non-demo selection, Failure when the side is not
        /// connected or the device returns no data, and Success otherwise.
        /// </summary>
        public void SetTrialPeriod(string fittingSessionId, Galmeria.Phoenix.StrictSide side, TrialPeriod period) {
            if(!IsDemoFlexHi(fittingSessionId, side)) {
                NotifyTrialPeriodChanged(fittingSessionId, side, TrialPeriodOperationResult.Error);
                return;
            }

            // The write transaction covers the device call, so session data is changed only after
            // the instrument confirms. Each failure branch rolls back explicitly before notifying.
            using (ISessionDataTransaction sessionDataTransaction = sessionStorage.GetSessionForWrite(fittingSessionId)) {
                SessionData sessionData = sessionDataTransaction.Session;

                if(TryGetMediumConnectionSessionForReadIfSideConnected(sessionData, side, out MediumConnectionSession mediumConnectionSession)) {
                    TrialPeriodData trialPeriodData = demoFlexService.SetTrialPeriodAsync(mediumConnectionSession, side, period).GetAwaiter().GetResult();
                    
                    if (trialPeriodData != null) {
                        sessionData.InstrumentSelection.Value(side).TrialPeriodData = trialPeriodData;
                        // Marks the session as changed before committing, so the new trial period
                        // counts as unsaved session data.
                        sessionData.IsSaved = false;
                        sessionDataTransaction.Commit();
                        NotifyTrialPeriodChanged(fittingSessionId, side, TrialPeriodOperationResult.Success);
                    } else {
                        sessionDataTransaction.Rollback();
                        NotifyTrialPeriodChanged(fittingSessionId, side, TrialPeriodOperationResult.Failure);
                    }
                } else {
                    sessionDataTransaction.Rollback();
                    NotifyTrialPeriodChanged(fittingSessionId, side, TrialPeriodOperationResult.Failure);
                }
            }
        }

        /// <summary>
        /// Reads the stored trial period from session data, not from the device. It returns null
        /// for non-demo selections or when no trial period was recorded.
        /// </summary>
        public TrialPeriod? GetTrialPeriod(string fittingSessionId, Galmeria.Phoenix.StrictSide side) {
            if(!IsDemoFlexHi(fittingSessionId, side)) {
                return null;
            }

            SessionData sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
            TrialPeriodData trialPeriodData = sessionData.InstrumentSelection.Value(side).TrialPeriodData;

            return trialPeriodData?.TrialPeriod;
        }

        /// <summary>
        /// Returns the remaining seconds computed from the stored data: the modification date plus
        /// the trial period's numeric value taken as a day count, minus the current UTC time,
        /// rounded. For example, a modification at 10:00 with a value of 7 gives an expiry seven
        /// days later at 10:00; checked six days after the change at 10:00, it returns 86400. After
        /// expiry the result is negative.
        /// </summary>
        public int? GetRemainingTrialPeriod(string fittingSessionId, Galmeria.Phoenix.StrictSide side) {
            if(!IsDemoFlexHi(fittingSessionId, side)) {
                return null;
            }

            SessionData sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
            TrialPeriodData trialPeriodData = sessionData.InstrumentSelection.Value(side).TrialPeriodData;
            if(trialPeriodData != null) {
                return (int)Math.Round(trialPeriodData.ModificationDate.AddDays((int)trialPeriodData.TrialPeriod).Subtract(DateTime.Now.ToUniversalTime()).TotalSeconds);
            }

            return null;
        }

        /// <summary>
        /// Unlike GetRemainingTrialPeriod, this asks the connected instrument directly and blocks
        /// on the call. It returns null when the selection is not demo-flex or the side is not
        /// connected.
        /// </summary>
        public int? GetRemainingTrialPeriodFromHi(string fittingSessionId, Galmeria.Phoenix.StrictSide side) {
            if(!IsDemoFlexHi(fittingSessionId, side)) {
                return null;
            }

            SessionData sessionData = sessionStorage.GetSessionForRead(fittingSessionId);

            if(TryGetMediumConnectionSessionForReadIfSideConnected(sessionData, side, out MediumConnectionSession mediumConnectionSession)) {
                return demoFlexService.GetTrialPeriodAsync(mediumConnectionSession, side).GetAwaiter().GetResult();
            }

            return null;
        }

        /// <summary>
        /// Yields false with a debug log when the session id is unknown or no instrument is
        /// selected on that side. A null InstrumentSelection counts as no selection.
        /// </summary>
        private bool TryGetInstrumentSelection(string fittingSessionId, Galmeria.Phoenix.StrictSide side, out InstrumentSelectionData instrumentSelection) {
            instrumentSelection = null;
            SessionData sessionData = sessionStorage.GetSessionForRead(fittingSessionId);

            if(sessionData == null) {
                this.Log().Debug("TryGetInstrumentSelection failed, invalid session id: " + fittingSessionId);
                return false;
            }

            instrumentSelection = sessionData.InstrumentSelection?.Value(side);
            if(instrumentSelection == null) {
                this.Log().Debug($"TryGetInstrumentSelection failed, InstrumentSelection == null in session id: {fittingSessionId}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Null-propagating check over the session, its instrument selection and the side's entry;
        /// any missing link gives false and a warning.
        /// </summary>
        private bool IsSelectionValid(SessionData sessionData, Galmeria.Phoenix.StrictSide side) {
            if(sessionData?.InstrumentSelection?.Value(side) == null) {
                this.Log().Warn($"Invalid instrument selection: no instrument selected on given side: {side}");
                return false;
            }

            return true;
        }

        private bool IsDemoFlexHi(string sessionId, Galmeria.Phoenix.StrictSide side) {
            SessionData sessionData = sessionStorage.GetSessionForRead(sessionId);

            // The short-circuit guarantees the side's selection exists before its demo-flex flag
            // is read.
            return IsSelectionValid(sessionData, side) && sessionData.InstrumentSelection.Value(side).IsDemoFlexInstrument;
        }

        /// <summary>
        /// Resolves the medium connection in two steps, first the id for the session and then the
        /// connection for read. It succeeds only if the requested side is currently connected. On
        /// any failure the out value is null.
        /// </summary>
        private bool TryGetMediumConnectionSessionForReadIfSideConnected(SessionData sessionData, Galmeria.Phoenix.StrictSide side, out MediumConnectionSession mediumConnectionSession) {
            if(!mediumConnectionStorage.TryFindMediumConnectionId(sessionData.SessionId, out var mediumConnectionId)) {
                this.Log().Warn($"MediumConnectionId was not found.");
                mediumConnectionSession = null;
                return false;
            }

            mediumConnectionSession = mediumConnectionStorage.GetMediumConnectionForRead(mediumConnectionId);
            if(mediumConnectionSession == null) {
                this.Log().Warn("MediumConnectionSession was not found.");
                return false;
            }

            if(!HasConnection(mediumConnectionSession, side)) {
                this.Log().Warn($"Instrument was not connected on given side: {side}.");
                mediumConnectionSession = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// False when the session, its connection state or the side's entry is missing, as well as
        /// for any status other than Connected.
        /// </summary>
        private bool HasConnection(MediumConnectionSession mediumConnectionSession, Galmeria.Phoenix.StrictSide side) {
            return mediumConnectionSession?.ConnectionState.Value(side)?.ConnectionStatus == InstrumentConnectionStatus.Connected;
        }

        /// <summary>
        /// CallerMemberName names the sensor after the calling method, so inside
        /// FillTechLevelFeatureDescriptions it is reported under that name.
        /// </summary>
        private IPerformanceSensor GetPerformanceSensor([System.Runtime.CompilerServices.CallerMemberName] string callerName = null) {
            return this.Log().CreatePerformanceSensor(nameof(DemoFlexManager), callerName);
        }

        /// <summary>
        /// Sends the result as XML with the reason fixed to User, since SetTrialPeriod is its only
        /// caller.
        /// </summary>
        private void NotifyTrialPeriodChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide side, TrialPeriodOperationResult result) {
            notificationCallbacksFactory(fittingSessionId, side).NotifyTrialPeriodChanged(new TrialPeriodChangedData {
                Result = result,
                Reason = TrialPeriodChangeReason.User,
            }.ToXmlString());
        }
    }
}

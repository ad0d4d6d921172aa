/*
 * Reads and writes firmware update packages cached on an upgrade session, per side, in two forms.
 * The first is a single package per side tagged with a serial (UpdatePackages). The second is a
 * per-side dictionary keyed by internal instrument model (UpdatePackagesForIIM). Lookups read the
 * upgrade session from storage and return a package only when its serial equals the requested one;
 * the Request methods first build identification data from the fitting session's instrument
 * selection or from a given instrument and price points. The Ensure and Invalidate writes go
 * through a PackageCacheUpdater that the factory creates on each call, while CacheUpdatePackage
 * edits the session of a caller-supplied transaction directly.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ApplicationService.LoggingService;
    using BusinessLogic.SessionStorage;
    using BusinessLogic.UpgradeSession;
    using Composition;

    /// <summary>
    /// Provides the package cache support
    /// </summary>
    [Export(typeof(IUpdatePackageCacheSupport), IsSingleton = true)]
    public class UpdatePackageCacheSupport : IUpdatePackageCacheSupport, ILoggable
    {
        /// <summary>
        /// Fitting session storage, read only to get the instrument selection for a side; being
        /// Lazy, it is resolved on first use.
        /// </summary>
        private readonly Lazy<ISessionStorage> sessionStorage;
        /// <summary>
        /// Upgrade session storage; this class only ever calls GetHiUpgradeSessionForRead on it,
        /// and all writes go through the updater or a transaction.
        /// </summary>
        private readonly Lazy<IHiUpgradeSessionStorage> hiUpgradeSessionStorage;
        /// <summary>
        /// Used only to create the update package identification data (UPID) for an instrument.
        /// </summary>
        private readonly Lazy<IFirmwareUpgradeDataSupport> firmwareUpgradeDataSupport;
        /// <summary>
        /// Builds an updater bound to one upgrade session id and side; it is called anew for every
        /// write or clear.
        /// </summary>
        private readonly PackageCacheUpdater.Factory packageCacheUpdaterFactory;

        /// <inheritdoc cref="ILoggable" />
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatePackageCacheSupport" /> class.
        /// </summary>
        /// <param name="sessionStorage">Session storage</param>
        /// <param name="hiUpgradeSessionStorage">HI upgrade session storage</param>
        /// <param name="firmwareUpgradeDataSupport">Firmware upgrade data support</param>
        /// <param name="packageCacheUpdaterFactory">Factory creating a PackageCacheUpdater</param>
        /// <param name="logging">Logging</param>
        [ImportingConstructor]
        public UpdatePackageCacheSupport(
            Lazy<ISessionStorage> sessionStorage,
            Lazy<IHiUpgradeSessionStorage> hiUpgradeSessionStorage,
            Lazy<IFirmwareUpgradeDataSupport> firmwareUpgradeDataSupport,
            PackageCacheUpdater.Factory packageCacheUpdaterFactory,
            [Instance(IsOptional = true)] ILogging<UpdatePackageCacheSupport> logging = null)
        {
            this.sessionStorage = sessionStorage;
            this.hiUpgradeSessionStorage = hiUpgradeSessionStorage;
            this.firmwareUpgradeDataSupport = firmwareUpgradeDataSupport;
            this.packageCacheUpdaterFactory = packageCacheUpdaterFactory;
            this.Logging = logging;
        }

        /// <inheritdoc />
        public bool TryGetCachedUpdatePackage(string hiUpgradeSessionId, StrictSide side, string serialNumber, out FirmwareUpdatePackage updatePackage)
        {
            // Unlike GetUpdatePackageCache, a missing session here is an error rather than a cache
            // miss.
            var hiUpgradeSession = this.hiUpgradeSessionStorage.Value.GetHiUpgradeSessionForRead(hiUpgradeSessionId);
            if (hiUpgradeSession == null)
            {
                throw new InvalidOperationException("Attempt to get a cached update package when there is no upgrade session.");
            }

            // A null UpdatePackages container short-circuits to null, which falls through to the
            // miss branch below.
            UpdatePackageData updatePackageData = hiUpgradeSession.UpdatePackages?.Value(side);

            // Strings are compared by exact value: a cached package for serial "A" is not returned
            // when "B" is asked for, and the out value becomes null.
            if (updatePackageData != null && updatePackageData.Serial == serialNumber)
            {
                updatePackage = updatePackageData.Package;
                return true;
            }

            updatePackage = null;
            return false;
        }

        /// <inheritdoc />
        public RequestResult<FirmwareUpdatePackage> RetrieveCachedUpdatePackageForInternalInstrumentModel(
            string hiUpgradeSessionId,
            StrictSide side,
            string serialNumber,
            int internalInstrumentModel)
        {
            FirmwareUpdatePackage updatePackage;

            // Turns the bool lookup into a cloud-style result: OK with the package on a hit,
            // FileNotFound with no result on a miss.
            if (this.TryGetCachedUpdatePackageForInternalInstrumentModel(
                hiUpgradeSessionId,
                side,
                serialNumber,
                internalInstrumentModel,
                out updatePackage))
            {
                return new RequestResult<FirmwareUpdatePackage>
                {
                    ResponseStatus = CloudResponseStatus.OK,
                    Result = updatePackage
                };
            }

            return new RequestResult<FirmwareUpdatePackage>
            {
                ResponseStatus = CloudResponseStatus.FileNotFound
            };
        }

        /// <inheritdoc />
        public bool TryGetCachedUpdatePackageForInternalInstrumentModel(
            string hiUpgradeSessionId,
            StrictSide side,
            string serialNumber,
            int internalInstrumentModel,
            out FirmwareUpdatePackage updatePackage)
        {
            var hiUpgradeSession = this.hiUpgradeSessionStorage.Value
                .GetHiUpgradeSessionForRead(hiUpgradeSessionId);

            // Throws in the same way as TryGetCachedUpdatePackage when the session id is unknown.
            if (hiUpgradeSession == null)
            {
                throw new InvalidOperationException("Attempt to get a cached update package when there is no upgrade session.");
            }

            // This reads the per-model dictionary cache, not the single-package cache used by
            // TryGetCachedUpdatePackage.
            var allUpdatePackageData = hiUpgradeSession.UpdatePackagesForIIM?.Value(side);

            // If allUpdatePackageData is null, the whole chain yields null. Otherwise the entry
            // must match both the model key and the serial stored inside the package's own
            // identification data. SingleOrDefault gives null on no match and throws if more than
            // one entry matches.
            updatePackage = allUpdatePackageData?
                .ToDictionary()
                .Where(x => x.Key == internalInstrumentModel)
                .Where(x => x.Value.Package.UpdatePackageIdentificationData.SerialNumber == serialNumber)
                .Select(x => x.Value.Package)
                .SingleOrDefault();

            return updatePackage != null;
        }

        /// <inheritdoc />
        public RequestResult<FirmwareUpdatePackage> RequestCachedUpdatePackage(
            string fittingSessionId,
            string hiUpgradeSessionId,
            StrictSide side,
            string logPrefix)
        {
            // Both out values are discarded; callers that need the UPID or the selection use the
            // overloads below.
            return this.RequestCachedUpdatePackage(fittingSessionId, hiUpgradeSessionId, side, logPrefix, out _, out _);
        }

        /// <inheritdoc />
        public RequestResult<FirmwareUpdatePackage> RequestCachedUpdatePackage(
            string fittingSessionId,
            string hiUpgradeSessionId,
            StrictSide side,
            string logPrefix,
            out UpdatePackageIdentificationData updatePackageIdentification)
        {
            return this.RequestCachedUpdatePackage(
                fittingSessionId,
                hiUpgradeSessionId,
                side,
                logPrefix,
                out updatePackageIdentification,
                out _);
        }

        /// <inheritdoc />
        public RequestResult<FirmwareUpdatePackage> RequestCachedUpdatePackage(
            string fittingSessionId,
            string hiUpgradeSessionId,
            StrictSide side,
            string logPrefix,
            out UpdatePackageIdentificationData updatePackageIdentification,
            out InstrumentSelectionData instrumentSelection)
        {
            // This default Error result with no package is returned by every failing step below.
            var requestResult = new RequestResult<FirmwareUpdatePackage>
            {
                Result = null,
                ResponseStatus = CloudResponseStatus.Error
            };

            // The out parameter must be assigned before the early returns; instrumentSelection is
            // assigned inside TryGetInstrumentSelection.
            updatePackageIdentification = null;

            // Create the UPID
            if (!this.TryGetInstrumentSelection(fittingSessionId, side, logPrefix, out instrumentSelection))
            {
                return requestResult;
            }

            // The serial in the created UPID is what the cached entry must match below.
            if (!this.TryCreateUpdatePackageIdentificationData(InstrumentInfo.FromInstrumentSelecion(instrumentSelection), side, out updatePackageIdentification))
            {
                return requestResult;
            }

            var updatePackageCache = this.GetUpdatePackageCache(hiUpgradeSessionId, side);
            // A miss here yields Error, not FileNotFound as in
            // RetrieveCachedUpdatePackageForInternalInstrumentModel. The UPID and selection outs
            // stay set even on a miss.
            if (updatePackageCache != null && updatePackageCache.Serial == updatePackageIdentification.SerialNumber)
            {
                return new RequestResult<FirmwareUpdatePackage>
                {
                    Result = updatePackageCache.Package,
                    ResponseStatus = CloudResponseStatus.OK
                };
            }

            return requestResult;
        }

        /// <inheritdoc />
        public RequestResult<FirmwareUpdatePackage[]> RequestCachedUpdatePackages(
            string hiUpgradeSessionId,
            StrictSide side,
            InstrumentInfo instrument,
            PricePointInfo[] pricePointInfos,
            out IEnumerable<UpdatePackageIdentificationData> updatePackageIdentifications)
        {
            var requestResult = new RequestResult<FirmwareUpdatePackage[]>
            {
                Result = null,
                ResponseStatus = CloudResponseStatus.Error
            };

            // Builds one UPID per price point; on failure the out is null and the result is Error.
            if (!this.TryCreateUpdatePackageIdentifications(instrument, side, pricePointInfos, out updatePackageIdentifications))
            {
                return requestResult;
            }

            // The UPIDs are only handed back to the caller. The lookup itself uses the price
            // points' models and the instrument's serial.
            return this.TryGetCachedUpdatePackages(hiUpgradeSessionId, side, pricePointInfos, instrument.Serial);
        }

        private RequestResult<FirmwareUpdatePackage[]> TryGetCachedUpdatePackages(
            string hiUpgradeSessionId,
            StrictSide side,
            PricePointInfo[] pricePointInfos,
            string serialNumber)
        {
            // Collects the model numbers to accept; duplicate price points do no harm, because
            // Contains only tests membership.
            var pps = new List<int>(pricePointInfos.Select(x => x.InternalInstrumentModel));

            var updatePackageCacheForIIM = this.GetUpdatePackagesCache(hiUpgradeSessionId, side);
            // Keeps the entries whose key is one of the requested models and whose package serial
            // matches. For example, models 10 and 20 with only model 10 cached under the right
            // serial give a one-element array.
            var updPackages = updatePackageCacheForIIM?
                .ToDictionary()
                .Where(x => pps.Contains(x.Key))
                .Where(x => x.Value.Package.UpdatePackageIdentificationData.SerialNumber == serialNumber)
                .Select(x => x.Value.Package)
                .ToArray();

            // An empty array counts as failure, just like a missing session or cache. So zero
            // price points, or no match, give Error with a null result.
            var hasResult = updPackages?.Any() ?? false;

            return new RequestResult<FirmwareUpdatePackage[]>
            {
                Result = hasResult ? updPackages : null,
                ResponseStatus = hasResult ? CloudResponseStatus.OK : CloudResponseStatus.Error
            };
        }

        /// <inheritdoc />
        public void EnsureUpdatePackageCacheForSerial(string hiUpgradeSessionId, StrictSide side, string serial, FirmwareUpdatePackage package)
        {
            if (package == null)
            {
                // A null package is rejected here, while CacheUpdatePackage treats null as a
                // request to clear the side.
                throw new ArgumentNullException(nameof(package), "Update package to store cannot be null");
            }

            var hiUpgradeSession = this.hiUpgradeSessionStorage.Value
                .GetHiUpgradeSessionForRead(hiUpgradeSessionId);

            // Skips the write when the side already holds a package for this serial. Only the
            // serial is compared, so a different package with the same serial is not stored.
            if (hiUpgradeSession != null && (hiUpgradeSession.UpdatePackages?.HasSide(side) ?? false) &&
                hiUpgradeSession.UpdatePackages.Value(side).Serial == serial)
            {
                this.Logging.Log().Debug("Package cache already contains proper package.");
                return;
            }

            // Otherwise the factory-built updater for this session and side stores the package
            // under the given serial.
            var updatePackageCacheUpdater = this.packageCacheUpdaterFactory(hiUpgradeSessionId, side);
            updatePackageCacheUpdater.UpdateCache(serial, package);
        }

        /// <inheritdoc />
        public void EnsureUpdatePackageCacheForInternalInstrumentModel(
            string hiUpgradeSessionId,
            StrictSide side,
            string serial,
            FirmwareUpdatePackage package)
        {
            if (package == null)
            {
                throw new ArgumentNullException(nameof(package), "Update package to store cannot be null");
            }

            var hiUpgradeSession = this.hiUpgradeSessionStorage.Value
                .GetHiUpgradeSessionForRead(hiUpgradeSessionId);

            // The model key comes from the package's own UPID. The serial comes from the
            // parameter, not from the UPID.
            var upid = package.UpdatePackageIdentificationData;

            // A write is skipped only if an entry has the same model and serial and already holds
            // ZipData. An entry without zip data is written again through the updater.
            if (hiUpgradeSession != null &&
                (hiUpgradeSession.UpdatePackagesForIIM?.HasSide(side) ?? false) &&
                hiUpgradeSession.UpdatePackagesForIIM
                                .Value(side)
                                .ToDictionary()                                    
                                .Where(x => x.Key == upid.InternalInstrumentModel)
                                .Where(x => x.Value.Package.UpdatePackageIdentificationData.SerialNumber == serial)
                                .Where(x => x.Value.Package.ZipData != null)
                                .Any())
            {
                this.Logging.Log().Debug("Packages cache already contains proper package.");
                return;
            }

            var updatePackageCacheUpdater = this.packageCacheUpdaterFactory(hiUpgradeSessionId, side);
            updatePackageCacheUpdater.UpdateCacheForInternalInstrumentModel(serial, package);
        }

        /// <inheritdoc />
        public void CacheUpdatePackage(
            IHiUpgradeSessionTransaction hiUpgradeSessionTransaction,
            StrictSide side,
            FirmwareUpdatePackage package)
        {
            // Changes are made on the transaction's session object; this method does not commit or
            // save anything itself.
            var session = hiUpgradeSessionTransaction.Session;
            if (package == null)
            {
                // A null package clears this side. If there is no UpdatePackages container yet,
                // there is nothing to clear and the call does nothing.
                session.UpdatePackages?.Assign(side, null);
                this.Logging.Log().Debug($"Package cache on the '{side}' side set to null.");

                return;
            }

            var serialNumber = package.UpdatePackageIdentificationData.SerialNumber;
            // Equality of serial alone counts as already cached, even if the package object
            // differs.
            if (session.UpdatePackages?.Value(side)?.Serial == serialNumber)
            {
                this.Logging.Log().Debug("Package cache already contains proper package.");
                return;
            }

            // The container is created on the first stored package, so the Assign call below
            // cannot hit null.
            if (session.UpdatePackages == null) 
            {
                session.UpdatePackages = new Sideable<UpdatePackageData>();
            }

            session.UpdatePackages.Assign(side, new UpdatePackageData(package, serialNumber));
            this.Logging.Log().Debug($"Package successfully added to cache: '{session.HiUpgradeSessionId}', side: '{side}', serialNumber: '{serialNumber}'");
        }

        /// <inheritdoc />
        public void InvalidateUpdatePackageCache(string hiUpgradeSessionId, StrictSide side)
        {
            // Clearing is delegated entirely to the updater for this session and side.
            var updatePackageCacheUpdater = this.packageCacheUpdaterFactory(hiUpgradeSessionId, side);
            updatePackageCacheUpdater.ClearCache();
        }

        private bool TryGetInstrumentSelection(string fittingSessionId, StrictSide side, string logPrefix, out InstrumentSelectionData instrumentSelection)
        {
            instrumentSelection = null;
            // The fitting session id is distinct from the upgrade session id used by the cache
            // lookups.
            var session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session == null)
            {
                // A missing fitting session is logged with the caller's prefix and reported as
                // failure, and the out value stays null.
                this.Logging.Log().Debug(logPrefix + " failed, invalid session id: " + fittingSessionId);
                return false;
            }

            // Returns true even when there is no selection for this side, so callers may receive a
            // null selection.
            instrumentSelection = session.InstrumentSelection?.Value(side);
            return true;
        }

        private bool TryCreateUpdatePackageIdentifications(
            InstrumentInfo instrument,
            StrictSide side,
            PricePointInfo[] pricePointInfos,
            out IEnumerable<UpdatePackageIdentificationData> updatePackageIdentifications) 
        {
            updatePackageIdentifications = null;
            var result = new List<UpdatePackageIdentificationData>();
            foreach (var pp in pricePointInfos)
            {
                // The identification factory is called once per price point, with the same
                // instrument each time. Any single failure aborts the whole list.
                if (!this.TryCreateUpdatePackageIdentificationData(instrument, side, out var data))
                {
                    return false;
                }

                // The model fields from the price point overwrite whatever the factory put there,
                // so each UPID names its own model.
                data.InternalInstrumentModel = pp.InternalInstrumentModel;
                data.GenericModel = pp.GenericModel;

                result.Add(data);
            }

            // The out value is assigned only after every price point has succeeded; with zero
            // price points it is an empty list.
            updatePackageIdentifications = result;
            return true;
        }

        private bool TryCreateUpdatePackageIdentificationData(
            InstrumentInfo instrument,
            StrictSide side,
            out UpdatePackageIdentificationData updatePackageIdentification)
        {
            // The second argument is always null here.
            updatePackageIdentification = this.firmwareUpgradeDataSupport.Value.CreateUpgradePackageIdentificationData(instrument, null);
            if (updatePackageIdentification == null)
            {
                // A null UPID is logged with the instrument and side, then reported as failure.
                this.Logging.Log().Debug($"Could not create UpdatePackageIdentificationData for {instrument}. Side: {side}");
                return false;
            }

            return true;
        }

        private UpdatePackageData GetUpdatePackageCache(string hiUpgradeSessionId, StrictSide side)
        {
            // A missing session counts as a cache miss (null) rather than an error.
            var hiUpgradeSession = this.hiUpgradeSessionStorage.Value.GetHiUpgradeSessionForRead(hiUpgradeSessionId);
            if (hiUpgradeSession == null)
            {
                return null;
            }

            var updatePackages = hiUpgradeSession.UpdatePackages;
            // Returns the single package data for the side, or null when the session has no
            // UpdatePackages container.
            return updatePackages?.Value(side);
        }

        /// <summary>
        /// The same lookup as GetUpdatePackageCache, but over the per-model dictionary cache used
        /// by TryGetCachedUpdatePackages.
        /// </summary>
        private UpdatePackageDataDict GetUpdatePackagesCache(string hiUpgradeSessionId, StrictSide side)
        {
            var hiUpgradeSession = this.hiUpgradeSessionStorage.Value.GetHiUpgradeSessionForRead(hiUpgradeSessionId);
            if (hiUpgradeSession == null)
            {
                return null;
            }

            var updatePackages = hiUpgradeSession.UpdatePackagesForIIM;
            return updatePackages?.Value(side);
        }
    }
}

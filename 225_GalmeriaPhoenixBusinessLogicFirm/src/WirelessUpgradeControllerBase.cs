/*
 * Looks up firmware update packages for one side of a session and reports what it finds through
 * the session's notification callbacks as XML strings. Each public entry point reads the update
 * package cache first and goes to the firmware upgrade data engine only on a cache miss, blocking
 * on that asynchronous call. A repository request clears the side's cache before it runs and
 * refills it only on success. The price point check caches each returned package by serial number,
 * and RetrieveUpdatePackageData later reads those entries back to fetch missing zip data.
 * Subclasses supply the log prefix, the blob download and per-package post-processing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    /// <summary>
    /// Base for wireless upgrade controllers: it fixes the cache-then-repository order and the
    /// notification payloads, and subclasses only decide how package blobs are fetched and what
    /// happens to each price point package.
    /// </summary>
    internal abstract class WirelessUpgradeControllerBase : UpgradeControllerBase, IFirmwareUpgradeWirelessController
    {
        /// <summary>
        /// Repository client used only when the cache has no usable answer.
        /// </summary>
        private readonly IFirmwareUpgradeDataEngineV2 firmwareUpgradeDataEngine;
        /// <summary>
        /// Converts between numeric internal instrument model keys and their entity strings, in
        /// both directions.
        /// </summary>
        private readonly IQueryHipcModel queryHipcModel;

        /// <summary>
        /// Text put at the start of every repository log message, so log lines show which subclass
        /// made the request.
        /// </summary>
        protected abstract string NameOf { get; }

        protected WirelessUpgradeControllerBase(ISessionStorage sessionStorage,
            IUpdatePackageCacheSupport updatePackageCacheSupport,
            IFirmwareUpgradeDataEngineV2 firmwareUpgradeDataEngine,
            IQueryHipcModel queryHipcModel,
            NotificationCallbacks.Factory notificationCallbacksFactory,
            ILogging logging)
            : base(sessionStorage, updatePackageCacheSupport, notificationCallbacksFactory, logging)
        {
            this.firmwareUpgradeDataEngine = firmwareUpgradeDataEngine;
            this.queryHipcModel = queryHipcModel;
        }

        /// <summary>
        /// Sends FirmwareUpgradeIsAvailable or FirmwareUpgradeIsNotAvailable for one side, using a
        /// cached package when one exists.
        /// </summary>
        public override void CheckForHIFirmwareUpgrade(
            string hiUpgradeSessionId,
            string fittingSessionId,
            StrictSide side,
            string locale,
            bool allowDevelopmentPackages,
            CancellationToken cancellationToken)
        {
            // The out identification is used as the repository query if the cache misses, so it
            // must be filled even when the lookup fails.
            var requestResult = UpdatePackageCacheSupport.RequestCachedUpdatePackage(
                fittingSessionId,
                hiUpgradeSessionId,
                side,
                $"{NameOf} - getting update package from cache",
                out UpdatePackageIdentificationData updatePackageIdentification);

            if (requestResult.ResponseStatus != CloudResponseStatus.Success)
            {
                // The instrument key of the requested side comes from the fitting session, while
                // the cache and repository calls are keyed by the upgrade session id.
                var sessionData = SessionStorage.GetSessionForRead(fittingSessionId);
                // GetAwaiter().GetResult() blocks the calling thread until the repository answers
                // and unwraps any exception instead of wrapping it in an AggregateException.
                requestResult = RequestUpdatePackage(
                    hiUpgradeSessionId,
                    side,
                    upid => firmwareUpgradeDataEngine.RequestAvailableUpdatePackage(upid,
                        sessionData.InstrumentSelection.Value(side).InstrumentKey,
                        allowDevelopmentPackages,
                        cancellationToken),
                    $"{NameOf} - requesting update package from the repository",
                    updatePackageIdentification).GetAwaiter().GetResult();
            }
            
            ProcessUpdatePackageAndNotifyIfValid(fittingSessionId, side, requestResult);
        }

        /// <summary>
        /// Shared single-package repository path: it clears the side's cache, runs the supplied
        /// request, and on success caches the result under the identification's serial number.
        /// </summary>
        private async Task<RequestResult<FirmwareUpdatePackage>> RequestUpdatePackage(
            string hiUpgradeSessionId,
            StrictSide side,
            Func<UpdatePackageIdentificationData, Task<RequestResult<FirmwareUpdatePackage>>> requestPackage,
            string logPrefix,
            UpdatePackageIdentificationData updatePackageIdentification)
        {
            // The cache is cleared before the request, so a failed request leaves this side with
            // no cached package rather than the stale one.
            UpdatePackageCacheSupport.InvalidateUpdatePackageCache(hiUpgradeSessionId, side);
            var requestResult = await requestPackage(updatePackageIdentification).ConfigureAwait(false);
            if (requestResult.ResponseStatus == CloudResponseStatus.Success)
            {
                var serialNumber = updatePackageIdentification.SerialNumber;
                // Only a Success result is cached; other statuses are logged and returned
                // unchanged for the caller to report.
                UpdatePackageCacheSupport.EnsureUpdatePackageCacheForSerial(hiUpgradeSessionId, side, serialNumber, requestResult.Result);
                this.Log().Debug($"{logPrefix} finished. Side: {side}");
            }
            else
            {
                this.Log().Debug($"{logPrefix} failed. Response status: {requestResult.ResponseStatus}. Side: {side}");
            }

            return requestResult;
        }

        /// <summary>
        /// Finds the update packages for the given price points of one instrument and always
        /// answers with NotifyPricePointsAvailable when a result exists.
        /// </summary>
        public void CheckAvailablePricePointsPackages(
            string hiUpgradeSessionId,
            string sessionIdToNotify,
            InstrumentInfo instrument,
            PricePointInfo[] pricePointsInfo,
            StrictSide side,
            bool allowDevelopmentPackages,
            CancellationToken cancellationToken)
        {
            // A copy of the price point array is passed; on a miss the out upids become the
            // identifications sent to the repository.
            var requestResult = UpdatePackageCacheSupport.RequestCachedUpdatePackages(
                hiUpgradeSessionId,
                side,
                instrument,
                pricePointsInfo.ToArray(),
                out var upids);

            if (requestResult.ResponseStatus != CloudResponseStatus.Success)
            {
                // The repository is queried by the instrument's configuration rather than by an
                // instrument key from the session.
                requestResult = RequestUpdatePackages(
                    hiUpgradeSessionId,
                    side,
                    upids => firmwareUpgradeDataEngine.RequestAvailableUpdatePackages(upids.ToArray(),
                        instrument.HipcConfiguration,
                        allowDevelopmentPackages,
                        cancellationToken),
                    $"{NameOf} - requesting update packages from the repository",
                    upids).GetAwaiter().GetResult();
            }

            ProcessUpdatePackagesAndNotifyIfValid(hiUpgradeSessionId, sessionIdToNotify, side, requestResult);
        }

        /// <summary>
        /// Multi-package form of RequestUpdatePackage: same invalidate, request and log steps, but
        /// each package is cached on its own.
        /// </summary>
        private async Task<RequestResult<FirmwareUpdatePackage[]>> RequestUpdatePackages(
            string hiUpgradeSessionId,
            StrictSide side,
            Func<IEnumerable<UpdatePackageIdentificationData>, Task<RequestResult<FirmwareUpdatePackage[]>>> requestPackages,
            string logPrefix,
            IEnumerable<UpdatePackageIdentificationData> updatePackageIdentifications)
        {
            UpdatePackageCacheSupport.InvalidateUpdatePackageCache(hiUpgradeSessionId, side);
            var requestResult = await requestPackages(updatePackageIdentifications).ConfigureAwait(false);
            if (requestResult.ResponseStatus == CloudResponseStatus.Success)
            {                
                // Each package is cached under its own serial number and internal instrument
                // model, which is how RetrieveUpdatePackageData finds it later.
                foreach (var package in requestResult.Result)
                {
                    UpdatePackageCacheSupport.EnsureUpdatePackageCacheForInternalInstrumentModel(hiUpgradeSessionId, side,
                        package.UpdatePackageIdentificationData.SerialNumber, package);
                }
                this.Log().Debug($"{logPrefix} finished. Side: {side}");
            }
            else
            {
                this.Log().Debug($"{logPrefix} failed. Response status: {requestResult.ResponseStatus}. Side: {side}");
            }

            return requestResult;
        }

        /// <summary>
        /// Expects CheckAvailablePricePointsPackages to have cached the package for this price
        /// point; it downloads zip data only when the cached entry has none.
        /// </summary>
        public void RetrieveUpdatePackageData(string upgradeSessionId, StrictSide side, PricePointDetails pricePoint, CancellationToken cancellationToken)
        {
            // GetIntProperty throws ArgumentException for an unknown model entity, so a bad price
            // point fails here, before any lookup or notification.
            var requestResult = UpdatePackageCacheSupport.RetrieveCachedUpdatePackageForInternalInstrumentModel(
                upgradeSessionId,
                side,
                pricePoint.SerialNumber,
                GetIntProperty(pricePoint.InternalInstrumentModel));

            if (requestResult.ResponseStatus != CloudResponseStatus.Success)
            {
                // A miss is only logged; the failure status still reaches the notification below
                // as a mapped non-success result.
                this.Log().Debug($"in RetrieveUpdatePackageData we expect to have package info for serial {pricePoint.SerialNumber}");
            } else if (requestResult.Result.ZipData == null) {
                // A cached entry without zip data holds identification only, so the blob is
                // fetched from its content URL and the subclass status replaces the cache status.
                requestResult.ResponseStatus = RetrieveBlobData(
                    requestResult.Result,
                    upgradeSessionId,
                    side,
                    pricePoint.SerialNumber,
                    GetIntProperty(pricePoint.InternalInstrumentModel),
                    () => firmwareUpgradeDataEngine.RetrieveBlobData(requestResult.Result.UpdatePackageIdentificationData.ContentUrl, cancellationToken),
                    $"{NameOf} - requesting package data from the repository").GetAwaiter().GetResult();
            }

            ProcessUpdatePackageDataAndNotifyIfValid(upgradeSessionId, side, requestResult, pricePoint.InternalInstrumentModel);
        }

        /// <summary>
        /// Implemented by subclasses to run retrievePackageData and store the fetched data; the
        /// returned status decides what RetrieveUpdatePackageData reports.
        /// </summary>
        protected abstract Task<CloudResponseStatus> RetrieveBlobData(FirmwareUpdatePackage package, string hiUpgradeSessionId, StrictSide side, string serialNumber, int internalInstrumentModel, Func<Task<RequestResult<FirmwareUpdatePackage>>> retrievePackageData, string logPrefix);

        /// <summary>
        /// Called once per package returned by the price point check, after that package's detail
        /// entry is built.
        /// </summary>
        protected abstract void PostProcessPackage(string hiUpgradeSessionId, StrictSide side, FirmwareUpdatePackage updatePackage);

        /// <summary>
        /// Parser used for zip data by the shared base class; it returns the V2 package format.
        /// </summary>
        protected override PackageZipCommon GetZipPackage(byte[] zipData)
        {
            return new PackageZipDataV2(zipData, this.Log().CreateLogging<PackageZipDataV1>());
        }

        /// <summary>
        /// A null result sends no notification at all, unlike a failed result, which sends
        /// FirmwareUpgradeIsNotAvailable.
        /// </summary>
        private void ProcessUpdatePackageAndNotifyIfValid(string fittingSessionId, StrictSide side, RequestResult<FirmwareUpdatePackage> requestResult)
        {
            if (requestResult == null)
            {
                return;
            }

            // When the status is Success but the zip data is invalid, or the status is not
            // Success, FirmwareUpgradeIsNotAvailable is sent.
            if (requestResult.ResponseStatus == CloudResponseStatus.Success)
            {
                var result = requestResult.Result;
                // Removes characters that XML cannot hold, so the release notes survive the XML
                // serialization of the notification.
                var releaseNotes = RemoveInvalidXmlCharacters(result.ReleaseNotes);

                // Availability depends on the zip data parsing as valid, not only on the response
                // status; the reported version comes from the zip, not from the identification.
                var packageZipData = new PackageZipDataV2(result.ZipData, this.Log());
                if (packageZipData.IsValid())
                {
                    // Whether the other side may stay on its version is worked out here from the
                    // fitting session's instrument selection.
                    NotificationCallbacksFactory(fittingSessionId, side).FirmwareUpgradeIsAvailable(
                        Serialization.ToXmlString(new FirmwareUpgradeAvailabilityData
                        {
                            Version = packageZipData.SoftwareRevision,            
                            PackageAvailable = true,
                            ReleaseNotes = releaseNotes,
                            SerialNumber = result.UpdatePackageIdentificationData.SerialNumber,
                            IsOfflineUpdate = IsOfflineUpdate,
                            OneSideUpdatePossible = IsOneSideUpdatePossible(fittingSessionId, side, result)
                        }));
                    return;
                }

                NotificationCallbacksFactory(fittingSessionId, side).FirmwareUpgradeIsNotAvailable();
            }
            else
            {
                NotificationCallbacksFactory(fittingSessionId, side).FirmwareUpgradeIsNotAvailable();
            }
        }

        private void ProcessUpdatePackagesAndNotifyIfValid(string hiUpgradeSessionId, string fittingSessionId, StrictSide side,
            RequestResult<FirmwareUpdatePackage[]> requestResult)
        {
            // Returns silently on null; any non-null result, failed or empty, still produces a
            // notification.
            if (requestResult == null)
            {
                return;
            }

            // The response status is mapped to the result enum sent to the caller, so a failure is
            // reported rather than dropped.
            var result = PackageRequestResultMapper.MapPackageRequestResult(requestResult.ResponseStatus);
            var pricePointsAvailabilityData = new PricePointsAvailabilityData
            {
                IsOfflineUpdate = IsOfflineUpdate,
                Result = result
            };

            // PricePointsDetails stays unset when the request failed or returned an empty array.
            if (requestResult.ResponseStatus == CloudResponseStatus.Success &&
                requestResult.Result.Any())
            {
                var pricePointsDetails = new List<PricePointDetailsData>();
                foreach (var updatePackage in requestResult.Result)
                {
                    // Each detail is marked available and one-side-updatable without checking the
                    // zip data or the other side's version, unlike the single-package path.
                    pricePointsDetails.Add(new PricePointDetailsData
                    {
                        InternalInstrumentModel = GetInternalInstrumentModel(updatePackage.UpdatePackageIdentificationData.InternalInstrumentModel),
                        SerialNumber = updatePackage.UpdatePackageIdentificationData.SerialNumber,
                        PackageAvailable = true,
                        OneSideUpdatePossible = true,
                        SoftwareRevisionString = updatePackage.UpdatePackageIdentificationData.SoftwareRevisionString,
                    });

                    PostProcessPackage(hiUpgradeSessionId, side, updatePackage);
                }

                pricePointsAvailabilityData.PricePointsDetails = pricePointsDetails.ToArray();
            }

            NotificationCallbacksFactory(fittingSessionId, side).NotifyPricePointsAvailable(
                Serialization.ToXmlString(pricePointsAvailabilityData));
        }

        /// <summary>
        /// Sends NotifyPricePointApplied with a result enum and the model string passed in, not one
        /// read from the package.
        /// </summary>
        private void ProcessUpdatePackageDataAndNotifyIfValid(string sessionId, StrictSide side, RequestResult<FirmwareUpdatePackage> requestResult, 
            string internalInstrumentModel)
        {
            if (requestResult == null)
            {
                return;
            }

            // A Success status is downgraded to InvalidPackage when the zip data fails to parse as
            // valid.
            var result = PackageRequestResultMapper.MapPackageRequestResult(requestResult.ResponseStatus);
            if (result == PackageRequestResult.Success)
            {
                var packageZipData = new PackageZipDataV2(requestResult.Result.ZipData, this.Log());
                if (!packageZipData.IsValid())
                {
                    result = PackageRequestResult.InvalidPackage;
                }
            }

            NotificationCallbacksFactory(sessionId, side).NotifyPricePointApplied(
                Serialization.ToXmlString(new PricePointAppliedResultData
                {
                    Result = result,
                    InternalInstrumentModel = internalInstrumentModel
                }));
        }

        /// <summary>
        /// True only when both sides are selected and either the other side has no recorded primary
        /// app version or the package version shares its major and is not newer.
        /// </summary>
        private bool IsOneSideUpdatePossible(string fittingSessionId, StrictSide side, FirmwareUpdatePackage updatePackage)
        {
            var instrumentSelection = SessionStorage.GetSessionForRead(fittingSessionId).InstrumentSelection;
            // With one side or no selection the result is false.
            if (instrumentSelection != null && instrumentSelection.HasBoth())
            {
                // Versions are compared after decoding the cloud version string from the package
                // identification.
                var packageActualType = StringFormatter.DecodeCloudVersionString(updatePackage.UpdatePackageIdentificationData.PrimaryAppVersion);
                // Flip selects the opposite side, whose installed version limits what this side
                // may receive.
                var secondHIType = instrumentSelection.Value(side.Flip()).PrimaryAppVersion;
                
                if (secondHIType == null)
                {
                    this.Log().Debug($"One side update is possible - primary app version received from cloud - /{packageActualType}/, no second HI is present");
                    return true;
                }

                // Example: package 3.2 with other side 3.4 gives true (same major, 3.2 <= 3.4);
                // package 3.5 against 3.4 gives false, and so does 4.0 against 3.4 since the
                // majors differ.
                if ((packageActualType.Major == secondHIType.Major) && (packageActualType <= secondHIType))
                {
                    this.Log().Debug($"One side update is possible - primary app version received from cloud - /{packageActualType}/, version of second HI - /{secondHIType}/");
                    return true;
                }

                this.Log().Debug($"One side update NOT possible - primary app version received from cloud - /{packageActualType}/, version of second HI - /{secondHIType}/");
            }
            return false;
        }

        /// <summary>
        /// Turns a numeric internal instrument model key into its entity string through the fixed
        /// HIID property name.
        /// </summary>
        private string GetInternalInstrumentModel(int iimKey)
        {
            return queryHipcModel.ConvertHiidPropertyToHipcEntity("HIID.EIMProductModelKey.InternalInstrumentModel", iimKey);
        }

        /// <summary>
        /// Inverse of GetInternalInstrumentModel: it returns the property value as an int.
        /// </summary>
        private int GetIntProperty(string hipcEntity)
        {
            if (queryHipcModel.TryConvertHipcEntityToHiidProperty(hipcEntity, out var pair))
            {
                return Convert.ToInt32(pair.Value);
            }

            // Unknown entities throw instead of returning a default, so no lookup runs with a
            // wrong model number.
            throw new ArgumentException("illegal hipcEntity = '" + hipcEntity + "' in GetIntProperty");
        }

        /// <summary>
        /// Keeps only characters XmlConvert.IsXmlChar accepts, so characters such as most control
        /// characters below 0x20 are dropped.
        /// </summary>
        private string RemoveInvalidXmlCharacters(string str)
        {
            return new string(str
                .Where(XmlConvert.IsXmlChar)
                .ToArray());
        }
    }
}

/*
 * Reads the spoken-notification language package installed on each connected side of a device
 * connection, checks a package provider for newer compatible versions, and keeps the result in
 * session temporary data. ReadLanguagePackageInfoAsync gathers per-side data through the device
 * data update manager, converts it with ExtractPackageInformation, marks newer versions via
 * QueryNewAvailableDduPackages and stores the result in the Regular location.
 * DiscoverSpokenNotificationConflicts and UpdateLanguagePackage read that stored data back, so
 * they need a prior read; without one they return early or return false. UpdateLanguagePackage
 * then downloads the newest matching package and starts applying it to one side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DeviceDataUpdate;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.Composition;
using Result = Syrora.MpConfig.Result;

namespace Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine
{
    /// <summary>
    /// Exported as a singleton, so per-call results are kept in the session's temporary data rather
    /// than in fields of this instance.
    /// </summary>
    [Export(typeof(ISpokenNotificationEngine), IsSingleton = true)]
    public class SpokenNotificationEngine : ISpokenNotificationEngine, ILoggable
    {
        /// <summary>
        /// Used to read each side's key id, installed package and update status, and to apply a
        /// downloaded package, with the port taken from the connection state.
        /// </summary>
        private readonly IDeviceDataUpdateManager deviceDataUpdateManager;
        /// <summary>
        /// Used to query compatible spoken-notification packages by key id and installed version,
        /// and to download a chosen package.
        /// </summary>
        private readonly IDeviceDataUpdatePackageProvider deviceDataUpdatePackageProvider;

        public ISpokenNotificationFwUpgradeTemporaryDataHandler FwUpgradeTemporaryDataHandler { get; }

        /// <summary>
        /// ExtractPackageInformation walks these entries in this order and switches on the name.
        /// The Type is the conversion target for KeyId, Language and SpeakerType. Adding an entry
        /// without a matching case makes every extraction throw ArgumentOutOfRangeException.
        /// </summary>
        private readonly List<(string, Type)> mandatoryDduPackageFields = new List<(string, Type)>
        {
            ("Version", typeof(Version)),
            ("KeyId", typeof(byte)),
            ("Language", typeof(string)),
            ("SpeakerType", typeof(string)),
        };

        /// <summary>
        /// The logger is optional and may be null when no logging instance is supplied.
        /// </summary>
        [ImportingConstructor]
        public SpokenNotificationEngine([Instance("HalAccessFacade")] IDeviceDataUpdateManager deviceDataUpdateManager,
                                        IDeviceDataUpdatePackageProvider deviceDataUpdatePackageProvider,
                                        ISpokenNotificationFwUpgradeTemporaryDataHandler spokenNotificationFwUpgradeTemporaryDataHandler,
                                        [Instance(IsOptional = true)] ILogging<SpokenNotificationEngine> logger = null)
        {
            this.deviceDataUpdateManager = deviceDataUpdateManager;
            this.deviceDataUpdatePackageProvider = deviceDataUpdatePackageProvider;
            FwUpgradeTemporaryDataHandler = spokenNotificationFwUpgradeTemporaryDataHandler;
            Logging = logger;
        }
        public ILogging Logging { get; }

        /// <summary>
        /// Starts one task per side, waits for all of them, then looks up newer versions and stores
        /// the combined result. A side whose task is cancelled is left out of the result. Any other
        /// failure is logged and rethrown through Task.WhenAll, so nothing is stored in temporary
        /// data.
        /// </summary>
        public async Task<SpokenNotificationPackages> ReadLanguagePackageInfoAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession,
                                                                                    IEnumerable<StrictSide> connectedSides)
        {
            SpokenNotificationPackages spokenNotificationPackages = new SpokenNotificationPackages();

            await Task.WhenAll(connectedSides.Select(async side =>
            {
                try
                {
                    // Each side has its own communication port, and every manager call below is
                    // addressed by the connection id plus this port.
                    string communicationPort = mediumConnectionSession.ConnectionState.Value(side).CommunicationPort;
                    int encryptionKeyId = await deviceDataUpdateManager
                        .GetKeyIdAsync(mediumConnectionSession.MediumConnectionId, communicationPort).ConfigureAwait(false);
                    IReadOnlyDictionary<string, object> dduInformationDic = await deviceDataUpdateManager
                        .GetCurrentDeviceDataUpdatePackageAsync(mediumConnectionSession.MediumConnectionId, communicationPort, DeviceDataUpdate.PackageCategory.SpeakerLanguage).ConfigureAwait(false);
                    DeviceDataUpdateStatusInformation deviceDataUpdateStatus = await deviceDataUpdateManager
                        .GetDeviceDataUpdateStatusAsync(mediumConnectionSession.MediumConnectionId, communicationPort).ConfigureAwait(false);
                    // The key id and update status come from separate calls and are merged here
                    // with the package dictionary into one per-side record.
                    SpokenNotificationPackageInformation spokenNotificationPackageInformation = ExtractPackageInformation(dduInformationDic, encryptionKeyId, deviceDataUpdateStatus);
                    spokenNotificationPackages.Assign(side, spokenNotificationPackageInformation);
                }
                catch (TaskCanceledException e)
                {
                    // Cancellation only drops this side. QueryNewAvailableDduPackages and the
                    // temporary data then see fewer sides, and later UpdateLanguagePackage calls
                    // for the dropped side return false.
                    this.Log().Error($"{nameof(ReadLanguagePackageInfoAsync)}. Package info not read for {side} side. Reason - TaskCanceledException occured.", e);
                }
                catch (Exception e)
                {
                    this.Log().Fatal($"{nameof(ReadLanguagePackageInfoAsync)}. Error accessing IDeviceDataUpdateManager", e);
                    throw;
                }
            })).ConfigureAwait(false);

            // Runs after all sides are read because it compares every side's version against one
            // query result and sets NewVersion on the shared records.
            await QueryNewAvailableDduPackages(spokenNotificationPackages).ConfigureAwait(false);
            spokenNotificationPackages.LogReadPackage(this);
            // Stored after the version query so the NewVersion values reach
            // DiscoverSpokenNotificationConflicts, which reads from this same Regular location.
            SpokenNotificationTemporaryDataHandlingUtility.SetTemporaryData(sessionData, spokenNotificationPackages, SpoNoTemporaryDataLocation.Regular);
            return spokenNotificationPackages;
        }

        /// <summary>
        /// Discover conflicts between left and right packages
        /// </summary>
        /// <param name="sessionData"></param>
        public void DiscoverSpokenNotificationConflicts(SessionData sessionData)
        {
            SpokenNotificationPackages spokenNotificationPackageInformation =
                SpokenNotificationTemporaryDataHandlingUtility.GetPackageInfoFromTemporaryData(sessionData, SpoNoTemporaryDataLocation.Regular);
            if (spokenNotificationPackageInformation == null)
            {
                return; //No previous spoken notification package information available
            }

            List<Sideable<SpokenNotificationConflictId>> spokenNotificationConflicts = new List<Sideable<SpokenNotificationConflictId>>();

            // A corrupt package on either side takes priority: only the corrupt entries are
            // recorded, and the binaural and monaural checks are skipped.
            Sideable<SpokenNotificationConflictId> languageCorruptConflicts = GetLanguageCorruptConflicts(spokenNotificationPackageInformation);
            if (languageCorruptConflicts.Any(conflictId => conflictId == SpokenNotificationConflictId.CorruptLanguage))
            {
                spokenNotificationConflicts.Add(languageCorruptConflicts);
            }
            else
            {
                // Update-available conflicts are looked for only when no language mismatch was
                // found. For example, "de" on the left and "fr" on the right yields a single
                // mismatch entry, even if newer versions exist.
                CheckForBinauralConflicts(spokenNotificationPackageInformation.StrictSides(), spokenNotificationPackageInformation, spokenNotificationConflicts);
                if (!spokenNotificationConflicts.Any())
                {
                    CheckForMonauralConflicts(spokenNotificationPackageInformation, spokenNotificationConflicts);
                }
            }

            // Replaces any earlier conflict list, with an empty list when nothing was found.
            // Clearing IsSaved marks the session as changed.
            spokenNotificationPackageInformation.SpokenNotificationConflicts = spokenNotificationConflicts;
            sessionData.IsSaved = false;

            spokenNotificationPackageInformation.LogConflicts(this);
        }

        /// <summary>
        /// Synchronous, and blocks on each provider and manager call. It returns true once the
        /// apply call has been started. The task returned by ApplyDeviceDataUpdatePackageAsync is
        /// not awaited, so true does not mean the device write finished. Every failure path logs
        /// and returns false instead of throwing, except exceptions other than
        /// TaskCanceledException raised while starting the apply.
        /// </summary>
        public bool UpdateLanguagePackage(SessionData sessionData, MediumConnectionSession mediumConnectionSession,
                                          IDeviceDataUpdateCallbacks deviceDataUpdateCallbacks, StrictSide side, string language, string speakerType, bool getPackageInfoFromFwUpgradeTemporaryData = false)
        {
            Log($"\nSPONO: {nameof(UpdateLanguagePackage)}. Update to {language} on side {side}. Speaker {speakerType}");
            // The flag selects which temporary-data slot supplies the key id and installed
            // version, Regular as written by ReadLanguagePackageInfoAsync or FwUpgrade.
            SpoNoTemporaryDataLocation sourceLocation = getPackageInfoFromFwUpgradeTemporaryData  ? SpoNoTemporaryDataLocation.FwUpgrade 
                                                                                                  : SpoNoTemporaryDataLocation.Regular;
            
            var spokenNotificationPackageInformation = SpokenNotificationTemporaryDataHandlingUtility.GetPackageInfoFromTemporaryData(sessionData, sourceLocation);

            // GetPackageInfoFromTemporaryData may return null when no data was stored.
            if (spokenNotificationPackageInformation == null || !spokenNotificationPackageInformation.HasSide(side))
            {
                this.Log().Error($"SPONO: {nameof(UpdateLanguagePackage)} failed - spoken notification package information not available for {side} side.");
                return false; // No information about package version, cannot query spoken notification packages
            }

            // This side's key id and installed package version decide which packages the provider
            // reports as compatible.
            SpokenNotificationPackageInformation sideInformation = spokenNotificationPackageInformation.Value(side);

            //If internet access not available, this will be captured in QueryCompatiblePackages call.
            FetchDataResult<DduPackageIdentification[]> fetchDataResult =
                deviceDataUpdatePackageProvider.QueryCompatiblePackagesAsync(Syrora.MpConfig.PackageCategory.SpoNo, sideInformation.KeyId, sideInformation.DduPackageVersion).ConfigureAwait(false)
                                               .GetAwaiter().GetResult();

            // Treats a successful query with no SpoNo entries the same as a failed query.
            if (fetchDataResult.Result != Result.Ok || !fetchDataResult.Data.OfType<SpoNoPackageIdentification>().Any())
            {
                Log($"\nSPONO: {nameof(deviceDataUpdatePackageProvider.QueryCompatiblePackagesAsync)}: Error queueing spoken notifications packages - Error : {fetchDataResult.ErrorMessage}, " +
                    $"HttpStatusCode: {fetchDataResult.HttpStatusCode}, Exception: {fetchDataResult.Exception?.Message}");

                return false;
            }

            fetchDataResult.Data.OfType<SpoNoPackageIdentification>().Log(this, nameof(UpdateLanguagePackage));

            //Retrieve latest version
            SpoNoPackageIdentification latestPackagesAvailable =
                fetchDataResult.Data.OfType<SpoNoPackageIdentification>()
                    .OrderByDescending(packageIdentification => packageIdentification.PackageVersion)
                    .FirstOrDefault(packageIdentification => CompareLanguage(packageIdentification.Language, language));

            if (latestPackagesAvailable == null)
            {
                this.Log().Error($"{nameof(UpdateLanguagePackage)}. Language package {language} not available for {side} side. Might be caused by lack of internet access.");
                return false;
            }

            //Download package information and convert it to a phoenix domain type.
            FetchDataResult<string> packageFetchDataString = deviceDataUpdatePackageProvider.DownloadPackageAsync(latestPackagesAvailable).ConfigureAwait(false)
                                                                                            .GetAwaiter().GetResult();

            if (packageFetchDataString.Result == Result.Ok)
            {
                Log($"\nSPONO: Successfully downloaded package {latestPackagesAvailable.Language} - Version {latestPackagesAvailable.PackageVersion}, Speaker {latestPackagesAvailable.SpeakerType}");
                // The downloaded JSON string is passed to the manager unchanged, wrapped in the
                // domain package type.
                DeviceDataUpdatePackage packageFetchData = ToPhoenixType(packageFetchDataString.Data);

                if (packageFetchData != null)
                {
                    try
                    {
                        // Computed before applying so that a resumed update reuses the token of an
                        // earlier failed write. GetUpdateToken itself blocks on a status query and
                        // can throw.
                        Guid updateToken = GetUpdateToken(mediumConnectionSession, side);

                        deviceDataUpdateManager.ApplyDeviceDataUpdatePackageAsync(mediumConnectionSession.MediumConnectionId,
                                                                                  mediumConnectionSession.ConnectionState.Value(side).CommunicationPort,
                                                                                  updateToken, packageFetchData, deviceDataUpdateCallbacks);
                        return true;
                    }
                    catch (TaskCanceledException ex)
                    {
                        this.Log().Error($"{nameof(UpdateLanguagePackage)}. Language package not updated for {side} side. Reason - TaskCanceledException occured.", ex);
                        return false;
                    }
                }
            }
            else //Error
            {
                Log($"\nSPONO: {nameof(deviceDataUpdatePackageProvider.DownloadPackageAsync)} : Error downloading spoken notifications package." +
                    $"Error : {packageFetchDataString.ErrorMessage} HttpStatusCode: {packageFetchDataString.HttpStatusCode} " +
                    $"Exception: {packageFetchDataString.Exception?.Message}");
                return false;
            }

            // Reached only when the downloaded package could not be wrapped.
            return false;
        }

        /// <summary>
        /// Reuses the existing token when the last update did not finish with UpdateOk and a token
        /// exists. For example, status Fatal with token T gives T again, while status UpdateOk, or
        /// any status with an empty token, gives a new Guid.
        /// </summary>
        private Guid GetUpdateToken(MediumConnectionSession mediumConnectionSession, StrictSide side)
        {
            Guid updateToken;
            string communicationPort = mediumConnectionSession.ConnectionState.Value(side).CommunicationPort;

            var previousDduStatus = deviceDataUpdateManager.GetDeviceDataUpdateStatusAsync(mediumConnectionSession.MediumConnectionId,
                                                                                           communicationPort).ConfigureAwait(false).GetAwaiter().GetResult();

            if (previousDduStatus.DeviceDataUpdateStatus != DeviceDataUpdateStatus.UpdateOk && previousDduStatus.UpdateToken != Guid.Empty)
            {
                // do not change updateToken when resuming after error
                updateToken = previousDduStatus.UpdateToken;
                Log($"\nSPONO: Start writing spono package after failed update with update-token {updateToken}");
            }
            else
            {
                // default case:    create new update token
                updateToken = Guid.NewGuid();
            }

            return updateToken;
        }

        /// <summary>
        /// Removes temporary data stored by ReadLanguagePackageInfoAsync 
        /// </summary>
        /// <param name="sessionData"></param>
        ///
        public void RemoveLanguagePackageInfoFromTemporaryData(SessionData sessionData, StrictSide side)
        {
            // Removes only the given side and only from the Regular location, so FwUpgrade data
            // and the other side stay in place.
            SpokenNotificationTemporaryDataHandlingUtility.RemoveTemporaryData(sessionData, side, SpoNoTemporaryDataLocation.Regular);
        }

        /// <summary>
        /// Assigns CorruptLanguage to each side whose package is flagged corrupt. Sides that are
        /// not corrupt are left unassigned, so the caller tests for CorruptLanguage rather than for
        /// None.
        /// </summary>
        private static Sideable<SpokenNotificationConflictId> GetLanguageCorruptConflicts(SpokenNotificationPackages spokenNotificationPackages)
        {
            Sideable<SpokenNotificationConflictId> spokenNotificationConflictId = new Sideable<SpokenNotificationConflictId>();
            foreach (StrictSide side in spokenNotificationPackages.StrictSides().Where(side => spokenNotificationPackages.Value(side).PackageIsCorrupt))
            {
                spokenNotificationConflictId.Assign(side, SpokenNotificationConflictId.CorruptLanguage);
            }
            return spokenNotificationConflictId;
        }

        /// <summary>
        /// Starts both sides at None and sets SpokenNotificationUpdateAvailable on each side whose
        /// NewVersion was set during the read. The entry is added only when at least one side
        /// differs from None. A side that is not connected stays None.
        /// </summary>
        private static void CheckForMonauralConflicts(SpokenNotificationPackages spokenNotificationPackages,
                                                      ICollection<Sideable<SpokenNotificationConflictId>> spokenNotificationConflicts)
        {
            if (spokenNotificationPackages.AsEnumerable().Any())
            {
                Sideable<SpokenNotificationConflictId> updateConflicts = new Sideable<SpokenNotificationConflictId> { Left = SpokenNotificationConflictId.None, Right = SpokenNotificationConflictId.None };
                foreach ((StrictSide side, SpokenNotificationPackageInformation information) in spokenNotificationPackages.StrictSides().Select(side => (side, spokenNotificationPackages.Value(side))))
                {
                    if (information.NewVersion != null)
                    {
                        updateConflicts.Assign(side, SpokenNotificationConflictId.SpokenNotificationUpdateAvailable);
                    }
                }
                if (HasAnyConflicts(updateConflicts))
                {
                    spokenNotificationConflicts.Add(updateConflicts);
                }
            }
        }

        private static bool HasAnyConflicts(Sideable<SpokenNotificationConflictId> conflicts)
        {
            // Returns true when at least one side holds a value other than None.
            return conflicts.AsEnumerable().Any(nv => nv != SpokenNotificationConflictId.None);
        }

        /// <summary>
        /// Applies only when exactly two sides are connected. The languages are compared with
        /// string equality, which is case-sensitive, so "de" against "de-DE" counts as a mismatch.
        /// </summary>
        private static void CheckForBinauralConflicts(IEnumerable<StrictSide> connectedSides,
                                                      SpokenNotificationPackages spokenNotificationPackages,
                                                      ICollection<Sideable<SpokenNotificationConflictId>> spokenNotificationConflicts)
        {
            if (connectedSides.Count() == 2 && spokenNotificationPackages.Left.Language != spokenNotificationPackages.Right.Language)
            {
                spokenNotificationConflicts.Add(new Sideable<SpokenNotificationConflictId>
                { Left = SpokenNotificationConflictId.BinauralLanguageMismatch, Right = SpokenNotificationConflictId.BinauralLanguageMismatch });
            }
        }

        /// <summary>
        /// Sends a single query built from the side with the lowest installed version, then marks
        /// every side that is older than the newest package in that side's language. For example,
        /// left 1.2 "de" and right 1.4 "de" query with left's key and 1.2. A latest 1.5 sets
        /// NewVersion 1.5 on both sides, while a latest 1.3 sets it only on the left.
        /// </summary>
        private async Task QueryNewAvailableDduPackages(SpokenNotificationPackages spokenNotificationPackages)
        {
            SpokenNotificationPackageInformation[] allSpokenNotificationPackageInfo = spokenNotificationPackages.AsEnumerable().ToArray();
            // Version is a reference type, so Min returns null when no side was read.
            // FirstOrDefault then yields null and the query is skipped.
            Version miniDduVersion = allSpokenNotificationPackageInfo.Min(packageInformation => packageInformation.DduPackageVersion);

            SpokenNotificationPackageInformation spokenNotificationPackageInfo =
                 allSpokenNotificationPackageInfo.FirstOrDefault(packageInformation => packageInformation.DduPackageVersion == miniDduVersion);

            if (spokenNotificationPackageInfo != null)
            {
                FetchDataResult<DduPackageIdentification[]> fetchDataResult = await deviceDataUpdatePackageProvider.QueryCompatiblePackagesAsync(
                    Syrora.MpConfig.PackageCategory.SpoNo, (byte)spokenNotificationPackageInfo.KeyId, spokenNotificationPackageInfo.DduPackageVersion).ConfigureAwait(false);

                if (fetchDataResult.Result == Result.Ok)
                {
                    fetchDataResult.Data.OfType<SpoNoPackageIdentification>().Log(this, nameof(QueryNewAvailableDduPackages));

                    //Retrieve latest version
                    SpoNoPackageIdentification latestPackage = fetchDataResult.Data.OfType<SpoNoPackageIdentification>()
                                                                 .OrderByDescending(packageIdentification => packageIdentification.PackageVersion)
                                                                 .FirstOrDefault(packageIdentification => packageIdentification.Language == spokenNotificationPackageInfo.Language);

                    foreach (var info in allSpokenNotificationPackageInfo.AsEnumerable())
                    {
                        // When no package matched, the lifted comparison with null is false and no
                        // side gets a NewVersion.
                        if (latestPackage?.PackageVersion > info.DduPackageVersion)
                        {
                            info.NewVersion = latestPackage?.PackageVersion;
                        }
                    }
                }
                else
                {
                    // A failed query is only logged, so NewVersion stays null and no
                    // update-available conflict follows.
                    Log($"\nSPONO: {nameof(deviceDataUpdatePackageProvider.QueryCompatiblePackagesAsync)} : Error queueing spoken notifications packages. " +
                        $"Error : {fetchDataResult.ErrorMessage} HttpStatusCode: {fetchDataResult.HttpStatusCode} " +
                        $"Exception: {fetchDataResult.Exception?.Message}");
                }
            }
        }

        /// <summary>
        /// Builds one side's record from the package dictionary and the separately read key id and
        /// status. Only InvalidCastException is logged here before being rethrown. A missing
        /// dictionary key, an invalid version string or a byte overflow propagates unlogged to the
        /// caller's general handler.
        /// </summary>
        private SpokenNotificationPackageInformation ExtractPackageInformation(IReadOnlyDictionary<string, object> dduInformationDic, int encryptionKeyId, DeviceDataUpdateStatusInformation deviceDataUpdateStatus)
        {
            SpokenNotificationPackageInformation spokenNotificationPackageInformation = new SpokenNotificationPackageInformation();

            foreach ((string field, Type convertTo) in mandatoryDduPackageFields)
            {
                try
                {
                    switch (field)
                    {
                        case "Version":
                            // The version is stored as an object array of numeric parts joined
                            // with dots. For example, {1, 2, 3} becomes "1.2.3" and then Version
                            // 1.2.3. The Version constructor accepts only two to four parts.
                            spokenNotificationPackageInformation.DduPackageVersion = new Version(
                                string.Join(".", ((object[])dduInformationDic[field]).Select(Convert.ToInt32)));
                            break;
                        case "KeyId":
                            // The key id comes from the argument, not the dictionary.
                            // Convert.ChangeType to byte throws OverflowException for values
                            // outside 0 to 255.
                            spokenNotificationPackageInformation.KeyId = (byte)Convert.ChangeType(encryptionKeyId, convertTo);
                            break;
                        case "Language":
                            spokenNotificationPackageInformation.Language = (string)Convert.ChangeType(dduInformationDic[field], convertTo);
                            break;
                        case "SpeakerType":
                            spokenNotificationPackageInformation.SpeakerType = (string)Convert.ChangeType(dduInformationDic[field], convertTo);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(dduInformationDic), $"Cannot convert mandatory DeviceDataUpdate package field {field} of type {convertTo.FullName}");
                    }
                }
                catch (InvalidCastException e)
                {
                    this.Log().Fatal($"Could not convert value {dduInformationDic[field]} of DeviceDataUpdate package property named {field} to type {convertTo.FullName}", e);
                    throw;
                }
            }

            // A Fatal status marks the package corrupt but keeps the extracted fields.
            // GetLanguageCorruptConflicts then reports CorruptLanguage for that side.
            if (deviceDataUpdateStatus.DeviceDataUpdateStatus == DeviceDataUpdateStatus.Fatal)
            {
                spokenNotificationPackageInformation.PackageIsCorrupt = true;
                return spokenNotificationPackageInformation;
            }

            return spokenNotificationPackageInformation;
        }

        private static DeviceDataUpdatePackage ToPhoenixType(string updatePackageJson)
        {
            return new DeviceDataUpdatePackage { UpdatePackageJson = updatePackageJson };
        }


        /// <summary>
        /// Same-length codes must match exactly, ignoring case, so "DE" matches "de" and "en-US"
        /// does not match "en-GB". For differing lengths, the package code must contain a hyphen
        /// and its first two characters must equal the selection. For example, "de-CH" matches
        /// "de", but "de" does not match a selection of "de-DE".
        /// </summary>
        internal static bool CompareLanguage(string packageLanguage, string selectedUiLanguage)
        {
            if (packageLanguage.Length == selectedUiLanguage.Length)
            {
                return packageLanguage.Equals(selectedUiLanguage, StringComparison.InvariantCultureIgnoreCase);
            }
            else
            {
                // If different length, then must be regional spoken notification like de or de-DE<region> 
                return packageLanguage.Contains('-') && packageLanguage.Substring(0, 2).Equals(selectedUiLanguage, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Writes at debug level only, checking IsDebugEnabled first. The caller still builds the
        /// interpolated message before the check.
        /// </summary>
        private void Log(string message)
        {
            if (this.Log().IsDebugEnabled)
            {
                this.Log().Debug(message);
            }
        }
    }
}

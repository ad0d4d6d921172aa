/*
 * Bridges the UI and the DemoFlex business layer for the hearing instruments in the current
 * selection. It fans price-point, package and trial-period requests out per side to the demo
 * manager and merges the answers: an intersection of price points, or the lower trial value of the
 * two sides. Package checks are asynchronous: the per-side results come back as
 * PricePointsAvailabilityChangedEvent and fill availablePackagesCache. A single
 * PricePointAvailabilityChanged is raised only once every expected side has answered. Selection,
 * activation and preference events clear the caches, and each cloud request gets its own
 * cancellation token so all of them can be cancelled at shutdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore; // no part holds this namespace
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    using static Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions; // 202's HipcConfiguration extensions (171 repeats ProductModel with the same signature; this inner import is found first)

    /// <summary>
    /// Exported as a singleton, so one instance holds the package cache, the token list and the
    /// remote flag for the whole application. Initialize must run before events arrive and before
    /// the remote flag is meaningful.
    /// </summary>
    [Export(typeof(IDemoFlexSupport), typeof(IPhoenixModule), IsSingleton = true)]
    internal class DemoFlexSupport : Module, IDemoFlexSupport, ILoggable
    {
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IHiFirmwareUpgradeManager> hiFirmwareUpgradeManager;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<IDateTimeProvider> dateTimeProvider;
        private readonly Lazy<IDemoFlexManager> demoFlexManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IKnowConnectedSides> knowConnectedSides;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<IPhoenixApplicationSettings> applicationSettings;
        private readonly Lazy<IFirmwareUpgradeInformationProvider> firmwareUpgradeInformationProvider;
        /// <summary>
        /// Read once in the constructor from the provider registered under "DemoFlex". Every
        /// package check, retrieval and cache invalidation runs against this fixed upgrade session,
        /// not the fitting session.
        /// </summary>
        private readonly string currentUpgradeSessionId;
        
        private readonly bool allowDevelopmentPackages;


        private IPhoenixApplicationSettings ApplicationSettings
        {
            get { return applicationSettings.Value; }
        }
        
        /// <summary>
        /// Holds a source for every cloud request made since the last CancelAllTokens. Entries are
        /// only removed when all of them are cancelled and disposed together.
        /// </summary>
        private readonly IList<CancellationTokenSource> cancellationTokenSources = new List<CancellationTokenSource>();
        /// <summary>
        /// Evaluated only in Initialize and never refreshed. It is one of the three conditions that
        /// make IsRemoteFittingEnabled true.
        /// </summary>
        private bool isTelririaProgrammerInRemote;
        /// <summary>
        /// Collects the per-side results of the asynchronous package checks. Its expected sides are
        /// reset by each CheckAvailablePricePointsPackages call and its contents are cleared by
        /// ClearCache.
        /// </summary>
        private readonly AvailablePackagesCache availablePackagesCache = new AvailablePackagesCache();

        [ImportingConstructor]
        public DemoFlexSupport(
            IModuleSupport moduleSupport,
            Lazy<IDemoFlexManager> demoFlexManager,
            Lazy<IProvideFittingSession> provideFittingSession,
            [Instance("DemoFlex")] Lazy<IHiUpgradeSessionInformationProvider> hiFirmwareUpgradeSessionInformationProvider,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IHiFirmwareUpgradeManager> hiFirmwareUpgradeManager,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<IDateTimeProvider> dateTimeProvider,
            Lazy<IKnowConnectedSides> knowConnectedSides,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IPhoenixApplicationSettings> applicationSettings,
            Lazy<IFirmwareUpgradeInformationProvider> firmwareUpgradeInformationProvider,
            [Instance(IsOptional = true)]Lazy<ILogging<DemoFlexSupport>> logging = null)
            : base(moduleSupport)
        {
            this.demoFlexManager = demoFlexManager;
            this.provideFittingSession = provideFittingSession;
            this.selectionSupport = selectionSupport;
            this.preferenceManager = preferenceManager;
            this.hiFirmwareUpgradeManager = hiFirmwareUpgradeManager;
            this.stringResolver = stringResolver;
            this.dateTimeProvider = dateTimeProvider;
            this.knowConnectedSides = knowConnectedSides;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.applicationSettings = applicationSettings;
            this.firmwareUpgradeInformationProvider = firmwareUpgradeInformationProvider;
            Logging = logging?.Value;
            // Reading Value here resolves the lazy session provider at construction time rather
            // than on first use.
            currentUpgradeSessionId = hiFirmwareUpgradeSessionInformationProvider.Value.SessionId;

            // Using TryParse due to the fact that there is a potential for returning null if the setting is missing.
            // Should be rewritten if the setting becomes mandatory or special behaviour is required in case of in missing/invalid setting.
            allowDevelopmentPackages = bool.TryParse(ApplicationSettings.LookupValue("AllowOfflineDevelopmentPackages"), out bool result) && result;

        }

        public ILogging Logging { get; }

        /// <summary>
        /// Sides whose instrument is not DemoFlex get null. If HasBoth is false, the first value
        /// from AsEnumerable is returned, or an empty sequence when that value is null. With two
        /// DemoFlex sides only the left side's price points whose InternalInstrumentModel also
        /// occurs on the right are kept.
        /// </summary>
        public IEnumerable<PricePointDetails> GetAvailablePricePoints(string fittingSessionId)
        {
            Sideable<IEnumerable<PricePointDetails>> pricePoints = new Sideable<IEnumerable<PricePointDetails>>();
            selectionSupport.Value.AvailableSides.ForEach(side =>
            {
                PricePointDetails[] pricePointsForSide = demoFlexManager.Value.IsDemoFlexInstrument(fittingSessionId, side) ? demoFlexManager.Value.GetAvailablePricePoints(fittingSessionId, side) : null;
                pricePoints.Assign(side, pricePointsForSide);
            });

            if (!pricePoints.HasBoth())
            {
                IEnumerable<PricePointDetails> all = pricePoints.AsEnumerable().FirstOrDefault();
                return all ?? Enumerable.Empty<PricePointDetails>();
            }

            IEnumerable<PricePointDetails> intersection = pricePoints.Left.Intersect(pricePoints.Right, new LambdaEqualityComparer<PricePointDetails>((pp1, pp2) => pp1.InternalInstrumentModel == pp2.InternalInstrumentModel));
            return intersection;
        }

        /// <summary>
        /// Same merge as the session-and-side overload, but instruments are identified by serial
        /// number. Without a fitting session id, the upgrade session id from the constructor is
        /// used.
        /// </summary>
        public IEnumerable<PricePointDetails> GetAvailablePricePoints(Sideable<string> serialNumbers, string fittingSessionId = null)
        {
            var sessionId = fittingSessionId ?? currentUpgradeSessionId;
            Sideable<IEnumerable<PricePointDetails>> pricePoints = new Sideable<IEnumerable<PricePointDetails>>();
            serialNumbers.StrictSides().ForEach(side =>
                {
                    PricePointDetails[] pricePointsForSide = demoFlexManager.Value.IsDemoFlexInstrument(sessionId, serialNumbers.Value(side)) ? demoFlexManager.Value.GetAvailablePricePoints(sessionId, serialNumbers.Value(side)) : null;
                    pricePoints.Assign(side, pricePointsForSide);
                });

            if (!pricePoints.HasBoth())
            {
                IEnumerable<PricePointDetails> all = pricePoints.AsEnumerable().FirstOrDefault();
                return all ?? Enumerable.Empty<PricePointDetails>();
            }

            IEnumerable<PricePointDetails> intersection = pricePoints.Left.Intersect(pricePoints.Right, new LambdaEqualityComparer<PricePointDetails>((pp1, pp2) => pp1.InternalInstrumentModel == pp2.InternalInstrumentModel));
            return intersection;
        }

        /// <summary>
        /// The cache is reset to the available sides before any request is issued, so each response
        /// arriving in OnPricePointsAvailabilityChanged counts toward IsCacheFull. Results are not
        /// returned here; they arrive later as events. Each side gets its own cancellable token.
        /// </summary>
        public void CheckAvailablePricePointsPackages(string fittingSessionId)
        {
            availablePackagesCache.Initialize(selectionSupport.Value.AvailableSides);
            UpdateMode preferredUpdateMode = preferenceManager.Value.GetPreference<UpdateMode>(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode);
            
            selectionSupport.Value.AvailableSides.ForEach(side =>
            {
                demoFlexManager.Value.CheckAvailablePricePointsPackages(currentUpgradeSessionId, fittingSessionId, side, preferredUpdateMode, allowDevelopmentPackages, CreateTokenForRequest());
            });
        }
        
        /// <summary>
        /// Serial-number variant: the expected sides are those present in serialNumbers, and no
        /// fitting session id is passed to the manager.
        /// </summary>
        public void CheckAvailablePricePointsPackages(Sideable<string> serialNumbers)
        {
            availablePackagesCache.Initialize(serialNumbers.StrictSides());
            UpdateMode preferredUpdateMode = preferenceManager.Value.GetPreference<UpdateMode>(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode);

            serialNumbers.SidedValuesForSides(serialNumbers).ForEach(serialNumber =>
            {
                demoFlexManager.Value.CheckAvailablePricePointsPackages(currentUpgradeSessionId, serialNumber.Side, serialNumber.Value, preferredUpdateMode, allowDevelopmentPackages, CreateTokenForRequest());
            });
        }

        public IEnumerable<PricePointDetails> GetCachedPossiblePricePoints()
        {
           return availablePackagesCache.GetCachedPossiblePricePoints();
        }

        /// <summary>
        /// Takes each side's serial number from the current selection. The package details come
        /// from the cached entry for that side and the chosen model, so a package check must
        /// already have filled the cache for these sides.
        /// </summary>
        public void RetrieveUpdatePackageData(IReadOnlyCollection<StrictSide> sidesToApply, PricePointDetails pricePoint)
        {
            UpdateMode preferredUpdateMode = preferenceManager.Value.GetPreference<UpdateMode>(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode);

            sidesToApply.ForEach(side =>
            {
                demoFlexManager.Value.RetrieveUpdatePackageData(currentUpgradeSessionId, 
                    side,
                    selectionSupport.Value.Instruments.ToSideable.Value(side).SerialNumber,
                    preferredUpdateMode,
                    availablePackagesCache.GetPricePointDetailsForSideAndModel(side, pricePoint.InternalInstrumentModel), 
                    CreateTokenForRequest());
            });
        }

        /// <summary>
        /// Same as the overload above, but with caller-supplied serial numbers instead of the
        /// current selection.
        /// </summary>
        public void RetrieveUpdatePackageData(Sideable<string> serialNumbers, IReadOnlyCollection<StrictSide> sidesToApply, PricePointDetails pricePoint)
        {
            UpdateMode preferredUpdateMode = preferenceManager.Value.GetPreference<UpdateMode>(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode);

            sidesToApply.ForEach(side =>
            {
                demoFlexManager.Value.RetrieveUpdatePackageData(currentUpgradeSessionId, side, serialNumbers.Value(side), preferredUpdateMode,
                    availablePackagesCache.GetPricePointDetailsForSideAndModel(side, pricePoint.InternalInstrumentModel), CreateTokenForRequest());
            });
        }

        public void SelectDemoFlexPackage(string internalInstrumentModel)
        {
            hiFirmwareUpgradeManager.Value.PushDemoFlexPackageToSession(currentUpgradeSessionId, internalInstrumentModel);
        }

        public event EventHandler<PricePointAvailabilityChangedEvent> PricePointAvailabilityChanged;
        public event EventHandler<PricePointAppliedEvent> PricePointApplied;

        public IEnumerable<TrialPeriod> GetAvailableTrialPeriods()
        {
            return demoFlexManager.Value.GetAvailableTrialPeriods();
        }

        /// <summary>
        /// Returns silently while remote fitting is active. Otherwise TrialPeriodChangeRequested is
        /// raised before the period is written to each connected DemoFlex side.
        /// </summary>
        public void SetTrialPeriod(string fittingSessionId, TrialPeriod period)
        {
            if (IsRemoteFittingEnabled())
            {
                return;
            }
            TrialPeriodChangeRequested?.Invoke(this, new TrialPeriodChangeRequestedEvent
            {
                FittingSessionId = fittingSessionId
            });
            GetConnectedDemoSides().ForEach(side => demoFlexManager.Value.SetTrialPeriod(fittingSessionId, side, period)) ;
        }

        /// <summary>
        /// With exactly one connected DemoFlex side, that side's period is returned directly. For
        /// zero or two connected sides, both sides are queried and the one with the lower
        /// underlying enum value wins; null comes back only when neither side has a period.
        /// </summary>
        public TrialPeriod? GetTrialPeriod(string fittingSessionId)
        {
            var connectedDemoSides = GetConnectedDemoSides().ToList();
            
            switch (connectedDemoSides.Count)
            {
                case 1:
                    return demoFlexManager.Value.GetTrialPeriod(fittingSessionId, connectedDemoSides.Single());
                case 2:
                case 0:
                default:
                    int? value = TakeLowerValueFromSides(side =>
                    {
                        var fromSide = demoFlexManager.Value.GetTrialPeriod(fittingSessionId, side);
                        return fromSide == null ? (int?) null : (int) fromSide;
                    });
                    return value == null ? (TrialPeriod?) null : (TrialPeriod) value;
            }
        }

        public TrialPeriod GetDefaultTrialPeriod()
        {
            return TrialPeriod.FortyTwoDays;
        }

        /// <summary>
        /// Values read from the instruments are preferred when any DemoFlex side is connected and
        /// no remote fitting is active. If that gives nothing, the manager's stored values for both
        /// sides are used, keeping the lower. The result is in seconds and may be negative once the
        /// trial has ended.
        /// </summary>
        public int? GetRemainingTrialPeriod(string fittingSessionId)
        {
            int? remainingTrialPeriod = null;
            var sides = GetConnectedDemoSides().ToList();
            if (sides.Any() && !IsRemoteFittingEnabled())
            {
                remainingTrialPeriod = sides.Count == 1 ?
                    demoFlexManager.Value.GetRemainingTrialPeriodFromHi(fittingSessionId, sides.Single()) :
                    TakeLowerValueFromSides(side => demoFlexManager.Value.GetRemainingTrialPeriodFromHi(fittingSessionId, side));
                
            }

            if (remainingTrialPeriod == null)
            {
                remainingTrialPeriod = TakeLowerValueFromSides(side => demoFlexManager.Value.GetRemainingTrialPeriod(fittingSessionId, side));
            }

            return remainingTrialPeriod;

        }

        /// <summary>
        /// Applies only when exactly one side is DemoFlex and the two product models differ. It
        /// then asks whether the commercial side's product model appears among the price points
        /// offered for the DemoFlex side. The non-DemoFlex side contributes nothing to
        /// GetAvailablePricePoints, so that check runs on the demo side's list alone.
        /// </summary>
        public bool CanUpgradeDemoPricePointToCommercial(string sessionId, Sideable<InstrumentKey> instruments)
        {
            if (!instruments.HasBoth() || instruments.Left.IsDemoFlexInstrument == instruments.Right.IsDemoFlexInstrument)
            {
                return false;
            }

            if (instruments.Left.InstrumentId.ProductModel() == instruments.Right.InstrumentId.ProductModel())
            {
                return false;
            }

            InstrumentKey instrumentKey = instruments.Left.IsDemoFlexInstrument ? instruments.Right : instruments.Left;
            string productModel = instrumentKey.InstrumentId.ProductModel();
            Sideable<string> serialNumbers = new Sideable<string>
            {
                Left = instruments.Left.SerialNumber,
                Right = instruments.Right.SerialNumber
            };

            return GetAvailablePricePoints(serialNumbers, sessionId).Any(pp => pp.InternalInstrumentModel == productModel);
        }

        /// <summary>
        /// Null means the update wizard may open. Otherwise the key explains why it cannot, with
        /// remote fitting checked before offline-only mode.
        /// </summary>
        public string DemoFlexUpdateCommandDescriptionKey => GetDemoFlexUpdateCommandDescriptionKey();

        /// <summary>
        /// Input is in seconds; null yields an empty string. Example: 518400 s is 6 days,
        /// Math.Ceiling gives 6, which is under 7, so EndsSoon is chosen unless the end falls
        /// today. 604800 s is exactly 7 days and gives EndsInFuture. A negative value always counts
        /// as ended, so endsSoon does not matter then.
        /// </summary>
        public string GetRemainingTrialPeriodHeaderString(int? remainingTrialPeriod)
        {
            if (remainingTrialPeriod == null)
            {
                return string.Empty;
            }
            bool endsToday = IsTrialEndingToday(remainingTrialPeriod.Value);
            bool hasEnded = remainingTrialPeriod < 0;
            TimeSpan remainingTime = TimeSpan.FromSeconds((double)remainingTrialPeriod);
            bool endsSoon = Math.Ceiling(remainingTime.TotalDays) < 7;

            if (!hasEnded && !endsToday && !endsSoon)
            {
                return stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Header.EndsInFuture");
            }
            if (!hasEnded && !endsToday && endsSoon)
            {
                return stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Header.EndsSoon");
            }
            if (!hasEnded && endsToday)
            {
                return stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Header.EndsToday");
            }
            if (hasEnded && endsToday)
            {
                return stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Header.HasEndedToday");
            }
            if (hasEnded && !endsToday)
            {
                return stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Header.HasEndedInThePast");
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds text such as weeks, days and an ended suffix from resolved format strings. Zero
        /// parts stay empty, which leaves extra spaces that the final Regex collapses. When the end
        /// falls on today's date only the "Today" text is returned.
        /// </summary>
        public string GetRemainingTrialPeriodContentString(int? remainingTrialPeriod)
        {
            if (remainingTrialPeriod == null)
            {
                return string.Empty;
            }
            if (IsTrialEndingToday(remainingTrialPeriod.Value))
            {
                return stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Content.Today");
            }

            var durationString = (weeks: "", days: "", endedSuffix: "");
            var weeksDays = GetWeeksDaysRemaining(remainingTrialPeriod.Value);
            // Signs are dropped with Math.Abs; whether the trial is past is expressed only through
            // endedSuffix.
            if (weeksDays.weeks != 0) 
            {
                int value = Math.Abs(weeksDays.weeks);
                string suffix = value == 1
                    ? stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Content.WeeksSuffix.Singular")
                    : stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Content.WeeksSuffix.Plural");

                string format = stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Content.DurationAndSuffix.Format(Duration.Suffix)");
                durationString.weeks = string.Format(format, value, suffix);
            }
            if (weeksDays.days != 0)
            {
                int value = Math.Abs(weeksDays.days);
                string suffix = value == 1
                    ? stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Content.DaysSuffix.Singular")
                    : stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Content.DaysSuffix.Plural");


                string format = stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Content.DurationAndSuffix.Format(Duration.Suffix)");
                durationString.days = string.Format(format, value, suffix);
            }
            
            if (remainingTrialPeriod < 0)
            {
                durationString.endedSuffix = stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Content.EndedXTimeAgoSuffix"); 
            }

            string str = string.Format(stringResolver.Value.GetString("String.DemoManager.TrialPeriodViewer.RemainingTime.Content.FullString.Format(Weeks.Days.EndedXTimeAgoSuffix)"), durationString.weeks, durationString.days, durationString.endedSuffix).Trim();
            // Collapse repeated spaces into a single space.
            return Regex.Replace(str, @" +", " ").Trim();


        }

        /// <summary>
        /// Compares calendar dates, not durations. At 23:00 local time, 7200 seconds lands on
        /// tomorrow and is not "today", while −3600 seconds still is.
        /// </summary>
        private bool IsTrialEndingToday(int remainingSeconds)
        {
            DateTime dateTimeNow = dateTimeProvider.Value.GetNow();
            return dateTimeNow.AddSeconds(remainingSeconds).Date == dateTimeNow.Date;
        }

        /// <summary>
        /// Partial days round away from zero. Example: 10 days 1 hour becomes 11 days, giving 1
        /// week and 4 days. −3.5 days becomes −4, giving 0 weeks (the cast truncates) and −4 days,
        /// because % keeps the sign.
        /// </summary>
        private (int weeks, int days) GetWeeksDaysRemaining(int remainingSeconds)
        {
            var remainingTimespan = TimeSpan.FromSeconds(remainingSeconds);
            double days = Math.Sign(remainingTimespan.TotalDays) * Math.Ceiling(Math.Abs(remainingTimespan.TotalDays));

            var weeks = (int)(days / 7d);
            var extraDays = (int)(days % 7d);
            return (weeks, extraDays);
        }

        /// <summary>
        /// Null detect info or no selected side gives false. Otherwise the detected values are
        /// placed on the selected side only and run through the two-sided check.
        /// </summary>
        public bool HasDemoCounterExceededMaxLimitSingleSide(DetectInformation detectInfo, StrictSide? selectedSide)
        {
            if (detectInfo == null || selectedSide == null)
            {
                return false;
            }

            Sideable<uint?> counter = new Sideable<uint?>();
            Sideable<bool?> isDemoFlex = new Sideable<bool?>();
            Sideable<string> serialNumbers = new Sideable<string>();
            counter.Assign(selectedSide.Value, detectInfo.DemoFlexCounter);
            isDemoFlex.Assign(selectedSide.Value, detectInfo.IsDemoFlexInstrument);
            serialNumbers.Assign(selectedSide.Value, detectInfo.SerialNumber);

            Sideable<bool> hasDemoCounterExceededMaxLimit = HasDemoCounterExceededMaxLimit(serialNumbers, isDemoFlex, counter);
            return hasDemoCounterExceededMaxLimit.Value(selectedSide.Value);
        }

        /// <summary>
        /// Uses the fitting session's stored counters. A side is flagged only if it is DemoFlex,
        /// its counter is at least 50, and the selected instrument passes IsGenerationOrLater(7,
        /// 1). With no DemoFlex side, a default Sideable is returned without reading counters.
        /// </summary>
        public Sideable<bool> HasDemoCounterReachedMaxLimit()
        {
            string sessionId = provideFittingSession.Value.SessionId;

            Sideable<bool> isDemoFlex = new Sideable<bool>
            {
                Left = demoFlexManager.Value.IsDemoFlexInstrument(sessionId, StrictSide.Left),
                Right = demoFlexManager.Value.IsDemoFlexInstrument(sessionId, StrictSide.Right)
            };

            if (!isDemoFlex.Any(x => x))
            {
                return new Sideable<bool>();
            }
            
            Sideable<int?> demoCounter = demoFlexManager.Value.GetDemoCounters(sessionId);
            Sideable<uint?> demoCounterUints = new Sideable<uint?>
            {
                Left = demoCounter.Left == null ? (uint?)null : (uint?)demoCounter.Left,
                Right = demoCounter.Right == null ? (uint?)null : (uint?)demoCounter.Right
            };
            var counterCompare = DemoCounterCompare(50, demoCounterUints);
            return new Sideable<bool>
            {
                Left = isDemoFlex.Left && counterCompare.Left && selectionSupport.Value.Instruments.Left.IsGenerationOrLater(7, 1),
                Right = isDemoFlex.Right && counterCompare.Right && selectionSupport.Value.Instruments.Right.IsGenerationOrLater(7, 1)
            };
        }

        /// <summary>
        /// Flags only instruments that differ from the current selection: a side whose serial
        /// number matches the selected instrument's is never reported. A missing selected
        /// instrument compares as null, so any non-null serial on that side counts as new.
        /// </summary>
        public Sideable<bool> HasDemoCounterExceededMaxLimit(Sideable<string> serialNumbers, Sideable<bool?> isDemoFlex, Sideable<uint?> counter)
        {
            if (!isDemoFlex.Any(x => x == true))
            {
                return new Sideable<bool>();
            }
            
            Sideable<bool> isNewInstrument = new Sideable<bool>
            {
                Left = selectionSupport.Value.Instruments.Left?.SerialNumber != serialNumbers.Left,
                Right = selectionSupport.Value.Instruments.Right?.SerialNumber != serialNumbers.Right
            };

            if (!isNewInstrument.Left && !isNewInstrument.Right)
            {
                return new Sideable<bool>();
            }
            
            var counterCompare = DemoCounterCompare(50, counter);
            return new Sideable<bool>
            {
                Left = isDemoFlex.Left == true && isNewInstrument.Left && counterCompare.Left,
                Right = isDemoFlex.Right == true && isNewInstrument.Right && counterCompare.Right
            };
        }

        /// <summary>
        /// A null counter never reaches the limit. Widening to long compares the full uint range
        /// against the int limit without wraparound.
        /// </summary>
        private Sideable<bool> DemoCounterCompare(int limit, Sideable<uint?> counter)
        {
            bool left = counter.Left != null && (long?)counter.Left >= limit;
            bool right = counter.Right != null && (long?)counter.Right >= limit;
            return new Sideable<bool>
            {
                Left = left,
                Right = right
            };
        }

        public event EventHandler<TrialPeriodChangeRequestedEvent> TrialPeriodChangeRequested;

        public event EventHandler<TrialPeriodChangedEvent> TrialPeriodChanged;

        public void CancelAllCloudRequests()
        {
            CancelAllTokens();
        }

        /// <summary>
        /// The remote-session condition is captured before subscribing, so handlers and checks that
        /// run afterwards see it set.
        /// </summary>
        public override void Initialize()
        {
            isTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");
            Subscribe();
        }

        private void Subscribe()
        {
            // The first three handlers use the default event thread; the rest are delivered on the
            // CommonUi thread.
            SubscribeToEvent<PricePointsAvailabilityChangedEvent>(OnPricePointsAvailabilityChanged);
            SubscribeToEvent<PricePointAppliedEvent>(OnPricePointsApplied);
            SubscribeToEvent<TrialPeriodChangedEvent>(OnTrialPeriodChanged);
            SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged, EventThread.CommonUi);
            SubscribeToEvent<InstrumentActivationEvent>(OnInstrumentActivationAttempted, EventThread.CommonUi);
            SubscribeToEvent<ApplicationShutdownEvent>(OnApplicationShutdownEvent, EventThread.CommonUi);
            SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged, EventThread.CommonUi);
        }

        private void LogEvent([CallerMemberName] string callerMemberName = null)
        {
            this.Log().Debug($"{callerMemberName} called in DemoFlexSupport");
        }

        /// <summary>
        /// Clears the local results, then invalidates the manager's package cache for both sides
        /// whether connected or not. Finally it re-runs the firmware upgrade check for each
        /// connected side.
        /// </summary>
        private void ClearCache()
        {
            availablePackagesCache.ClearCache();
            foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
            {
                demoFlexManager.Value.InvalidatePricePointPackageCache(currentUpgradeSessionId, provideFittingSession.Value.SessionId, side);
            }

            foreach (var connectedSide in knowConnectedSides.Value.ConnectedSides)
            {
                firmwareUpgradeInformationProvider.Value.CheckForHIFirmwareUpgrade(provideFittingSession.Value.SessionId, connectedSide);
            }
        }

        /// <summary>
        /// Both sides are always queried. A null side is treated as int.MaxValue. Example: left 5,
        /// right null gives 5; both null gives null rather than int.MaxValue.
        /// </summary>
        private int? TakeLowerValueFromSides(Func<StrictSide, int?> valueProvider)
        {
            int? leftValue = valueProvider(StrictSide.Left);
            int? rightValue = valueProvider(StrictSide.Right);
            if (leftValue == null && rightValue == null)
            {
                return null;
            }
            return Math.Min(leftValue ?? int.MaxValue, rightValue ?? int.MaxValue);
        }

        /// <summary>
        /// Only sides whose selected instrument is DemoFlex and that are also connected. If either
        /// source is null, the result is empty.
        /// </summary>
        private IEnumerable<StrictSide> GetConnectedDemoSides()
        {
            var demoFlexSidesFromObservableSideable = selectionSupport.Value.Instruments?.SidesWhere(x => x != null && x.IsDemoFlexInstrument);
            var connectedSides = knowConnectedSides.Value.ConnectedSides;
            if (demoFlexSidesFromObservableSideable == null || connectedSides == null)
            {
                return Enumerable.Empty<StrictSide>();
            }
            
            return demoFlexSidesFromObservableSideable.Intersect(connectedSides);
        }

        private string GetDemoFlexUpdateCommandDescriptionKey()
        {
            if (IsRemoteFittingEnabled())
            {
                return "String.DemoFlex.CannotOpenWizard.RemoteFitting";
            }

            if (IsOfflinePreferredUpdateModeSelected())
            {
                return "String.DemoFlex.CannotOpenWizard.OfflinePreferredUpdateMode";
            }
            return null;
        }

        private bool IsRemoteFittingEnabled()
        {
            // Any started visit, any remote-assistance state other than off, or a remote
            // programmer session counts as remote fitting.
            return remoteAssistanceStatus.Value.IsVisitStarted || !remoteAssistanceStatus.Value.IsOff || isTelririaProgrammerInRemote;
        }


        private bool IsOfflinePreferredUpdateModeSelected()
        {
            return preferenceManager.Value.GetPreference<UpdateMode>(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode) == UpdateMode.OfflineOnly;
        }

        /// <summary>
        /// Each request gets its own source so CancelAllTokens can stop every outstanding request
        /// at once.
        /// </summary>
        private CancellationToken CreateTokenForRequest()
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            cancellationTokenSources.Add(cancellationTokenSource);
            return cancellationTokenSource.Token;
        }

        private void CancelAllTokens()
        {
            if (cancellationTokenSources == null)
            {
                return;
            }
            // Each source is cancelled before it is disposed so outstanding requests observe the
            // cancellation. The list is then emptied so the disposed sources are not reused.
            foreach (var tokenSource in cancellationTokenSources)
            {
                tokenSource.Cancel();
                tokenSource.Dispose();
            }

            cancellationTokenSources.Clear();
        }

        /// <summary>
        /// Stores this side's result and raises the public event only after every expected side has
        /// reported. A server error recorded in the cache overrides the success result.
        /// </summary>
        private void OnPricePointsAvailabilityChanged(PricePointsAvailabilityChangedEvent e)
        {
            LogEvent();
            availablePackagesCache.SetPackagesForSide(e.Side, e.PricePoints, e.Result);
            if (availablePackagesCache.IsCacheFull())
            {
                PricePointAvailabilityChanged?.Invoke(this, new PricePointAvailabilityChangedEvent
                {
                    FittingSessionId = e.FittingSessionId,
                    PossibleInternalInstrumentsModels = availablePackagesCache.GetPossiblePricePoints(),
                    Result = availablePackagesCache.ServerErrorOccured ? availablePackagesCache.ServerResponseResult : PackageRequestResult.PackageInformationAvailable
                });
            }
        }

        private void OnPricePointsApplied(PricePointAppliedEvent e)
        {
            LogEvent();
            PricePointApplied?.Invoke(this, e);
        }

        private void OnTrialPeriodChanged(TrialPeriodChangedEvent e)
        {
            LogEvent();
            TrialPeriodChanged?.Invoke(this, e);
        }

        private void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            // Only a change of the preferred update mode matters, because it changes which
            // packages the cloud check may return.
            if (!e.Path.Equals(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode))
            {
                return;
            }
            LogEvent();
            // The cache is cleared before the re-check so the new results are not mixed with those
            // from the old update mode.
            ClearCache();
            CheckAvailablePricePointsPackages(provideFittingSession.Value.SessionId);
        }

        private void OnInstrumentActivationAttempted(InstrumentActivationEvent e)
        {
            LogEvent();
            // Other activation results leave the caches untouched.
            if (e.ActivationResult == ActivateInstrumentsResult.Activated || e.ActivationResult == ActivateInstrumentsResult.NoActivationPossible)
            {
                ClearCache();
            }
        }

        private void OnApplicationShutdownEvent(ApplicationShutdownEvent e)
        {
            CancelAllTokens();
        }

        /// <summary>
        /// Only clears the caches; unlike a preference change, no new package check is started
        /// here.
        /// </summary>
        private void OnSelectionChanged(SelectionChangedEvent obj)
        {
            ClearCache();
        }
    }
}

/*
 * Registers commands that open local PDF info sheets or a version-specific web page, and resolves
 * printout PDF paths. On Initialize, OpenInfoSheetCommandsModule registers web commands that
 * forward a formatted link to the "OpenWebsite" command, plus PDF commands keyed by group id. Each
 * group's path and file existence are looked up once and cached until the application language
 * changes. When the Zentatra feature is off, the tinnitus checklist command also gets an
 * availability predicate, backed by a nullable cache that selection, navigation, session and
 * user-flow events clear. PrintoutFilePathProviderBase parses a printout id, looks up a culture
 * and asks a shared resolver, built lazily from an XML map, for the matching PDF path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FileFormat;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.ExternalDocuments
{
    /// <summary>
    /// Exported with IsSingleton set, so the dictionaries and tinnitus cache below are per-instance
    /// state shared by every command this module registers.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class OpenInfoSheetCommandsModule : Module, ILoggable
    {
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<IPdfFileSupport> pdfFileSupport;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IDocumentLauncher> documentLauncher;
        private readonly Lazy<IPhoenixVersion> phoenixVersion;
        private readonly Lazy<IFileSystemHelpers> fileSystemHelpers;
        /// <summary>
        /// Group id to resolved PDF path, filled in the same step as available, so LaunchInfoSheet
        /// can index it once CanLaunchInfoSheet has returned true.
        /// </summary>
        private readonly Dictionary<string, string> fileNames = new Dictionary<string, string>();
        /// <summary>
        /// Existence result from the first check per group; it is not checked again until
        /// ResetFileStatus, so a file added later stays unavailable until the language changes.
        /// </summary>
        private readonly Dictionary<string, bool> available = new Dictionary<string, bool>();
        /// <summary>
        /// Groups already reported as missing, which limits the warning to one per group between
        /// resets.
        /// </summary>
        private readonly Dictionary<string, bool> warned = new Dictionary<string, bool>();
        /// <summary>
        /// Last organizer step reported by NavigationChangedEvent; "ClientStep" and "FamilyStep"
        /// make the tinnitus checklist unavailable.
        /// </summary>
        private string currentOrganizerStep;
        /// <summary>
        /// False until a UserFlowReadyEvent reports ready, so the tinnitus checklist starts out
        /// unavailable.
        /// </summary>
        private bool userFlowReady;
        private readonly Lazy<ILogging<OpenInfoSheetCommandsModule>> logging;
        /// <summary>
        /// Null when the optional logging import was not supplied.
        /// </summary>
        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public OpenInfoSheetCommandsModule(
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IPdfFileSupport> pdfFileSupport,
            Lazy<IUsageLogger> usageLogger,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IDocumentLauncher> documentLauncher,
            Lazy<IViewController> viewController,
            Lazy<IPhoenixVersion> phoenixVersion,
            Lazy<IFileSystemHelpers> fileSystemHelpers,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<OpenInfoSheetCommandsModule>> logging = null)
            : base(moduleSupport)
        {
            this.logging = logging;
            this.tinnitusSupport = tinnitusSupport;
            this.pdfFileSupport = pdfFileSupport;
            this.usageLogger = usageLogger;
            this.fittingSupport = fittingSupport;
            this.documentLauncher = documentLauncher;
            this.viewController = viewController;
            this.phoenixVersion = phoenixVersion;
            this.fileSystemHelpers = fileSystemHelpers;
        }

        public override void Initialize()
        {
            // All six web command ids share one execute/can-execute pair, so each of them opens
            // the same formatted link.
            RegisterWebInfoSheetCommand("Launch_CableOverview");
            RegisterWebInfoSheetCommand("Launch_DaiFm");
            RegisterWebInfoSheetCommand("Launch_ProductInformation");
            RegisterWebInfoSheetCommand("Launch_ProgrammingDevicesOverview");
            RegisterWebInfoSheetCommand("Launch_InstructionsForUse");
            RegisterWebInfoSheetCommand("Launch_ResourceCenter");

            // The first argument is the group id used to look up the PDF; the second is the
            // command id under which it is registered.
            RegisterInfoSheetCommand("IS_CABLE_GUIDE", "Launch_CableOverviewLocal");
            RegisterInfoSheetCommand("IS_EARLYLISTENINGFUNCTION", "Launch_EarlyListeningFunction");
            RegisterInfoSheetCommand("IS_CHILDRENHOMEINVENTORY", "Launch_ChildrenHomeInventory");
            RegisterInfoSheetCommand("IS_CHILDFAMILYMEMBER", "Launch_CHILDFamilyMember");
            RegisterInfoSheetCommand("IS_PEACHRATINGSCALE", "Launch_PEACHRatingScale");
            RegisterInfoSheetCommand("IS_PEACHSCORESHEET", "Launch_PEACHScoreSheet");
            // Without the Zentatra feature, the tinnitus checklist also needs an availability check.
            // With Zentatra, it goes through the navigation-menu variant, which instead checks that
            // the active view is not busy.
            if (!IsFeatureEnabled(FeatureName.Zentatra))
            {
                RegisterInfoSheetCommand("IS_TINNITUSCHECKLIST", "Launch_TinnitusChecklist", IsTinnitusChecklistAvailable);
            }
            else
            {
                RegisterInfoSheetCommandNavigationMenu("IS_TINNITUSCHECKLIST", "Launch_TinnitusChecklist");
            }

            // These variants also require the active view not to be busy before they can execute.
            RegisterInfoSheetCommandNavigationMenu("IS_BIMODALINFO", "Launch_BimodalInfo");
            RegisterInfoSheetCommandNavigationMenu("IS_CROSINFO", "Launch_CrosInfo");
            RegisterInfoSheetCommandNavigationMenu("IS_TECHNICAL_MEASUREMENT_GUIDE", "Launch_TechnicalMeasurementGuide");

            // Clearing the caches forces every group's path and existence to be resolved again on
            // its next query.
            SubscribeToEvent<ApplicationLanguageChangedEvent>(ResetFileStatus, EventThread.MainThread);
            
            // These events only feed the tinnitus availability cache, which is used only when Zentatra
            // is off.
            if (!IsFeatureEnabled(FeatureName.Zentatra))
            {
                SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged, EventThread.MainThread);
                SubscribeToEvent<NavigationChangedEvent>(OnNavigationChanged, EventThread.MainThread);
                SubscribeToEvent<SessionDataLoadedEvent>(OnSessionDataLoaded, EventThread.MainThread);
                SubscribeToEvent<SessionDataChangedEvent>(OnSessionDataChanged, EventThread.MainThread);
                SubscribeToEvent<UserFlowReadyEvent>(OnUserFlowReady, EventThread.MainThread);
            }
        }

        /// <summary>
        /// Both lambdas capture groupId, so each registered command stays bound to its own sheet;
        /// the availability predicate is passed to PhoenixCommand only when one is given.
        /// </summary>
        private void RegisterInfoSheetCommand(string groupId, string commandId, Func<object, bool> isAvailable = null)
        {
            PhoenixCommand command;
            if (isAvailable != null)
            {
                command = new PhoenixCommand(e => LaunchInfoSheet(groupId),
                    e => CanLaunchInfoSheet(groupId),
                    isAvailable) { Id = commandId };
            }
            else
            {
                command = new PhoenixCommand(e => LaunchInfoSheet(groupId),
                    e => CanLaunchInfoSheet(groupId)) { Id = commandId };
            }
            RegisterCommand(command);
        }

        /// <summary>
        /// Same as RegisterInfoSheetCommand, but can-execute goes through
        /// CanLaunchInfoSheetFromNavigationMenu and adds the busy-view check.
        /// </summary>
        private void RegisterInfoSheetCommandNavigationMenu(string groupId, string commandId, Func<object, bool> isAvailable = null)
        {
            PhoenixCommand command;
            if (isAvailable != null)
            {
                command = new PhoenixCommand(e => LaunchInfoSheet(groupId),
                    e => CanLaunchInfoSheetFromNavigationMenu(groupId),
                    isAvailable)
                { Id = commandId };
            }
            else
            {
                command = new PhoenixCommand(e => LaunchInfoSheet(groupId),
                    e => CanLaunchInfoSheetFromNavigationMenu(groupId))
                { Id = commandId };
            }
            RegisterCommand(command);
        }

        private void ResetFileStatus(ApplicationLanguageChangedEvent obj)
        {
            fileNames.Clear();
            available.Clear();
            warned.Clear();
        }

        /// <summary>
        /// Rechecking here ensures fileNames holds groupId before it is indexed; when the sheet is
        /// unavailable, nothing is launched or logged.
        /// </summary>
        private void LaunchInfoSheet(string groupId)
        {
            if (CanLaunchInfoSheet(groupId))
            {
                string path = fileNames[groupId];
                documentLauncher.Value.Launch(path);
                usageLogger.Value.LaunchInfoSheet(groupId, path);
            }
        }

        /// <summary>
        /// Resolves lazily: the first query for a group gets the file name from pdfFileSupport,
        /// records whether it exists, and warns once if not. Later queries only read the cache.
        /// Example: the first query for IS_CABLE_GUIDE finds no file, stores false, logs the
        /// warning and marks it warned; further queries return false without touching the file
        /// system until the language changes.
        /// </summary>
        private bool CanLaunchInfoSheet(string groupId)
        {
            if (!available.ContainsKey(groupId))
            {
                string fileName = pdfFileSupport.Value.GetInfoSheetFileName(groupId, null);
                fileNames[groupId] = fileName;
                available[groupId] = fileSystemHelpers.Value.FileExists(fileName);
                if (!available[groupId] && (!warned.ContainsKey(groupId)))
                {
                    this.Log().Warn("The PDF '{0}' for {1} does not exist in the installation folder.", fileName, groupId);
                    warned[groupId] = true;
                }
            }
            return available[groupId];
        }

        /// <summary>
        /// The file check runs first, so the path is cached even when the view is busy.
        /// </summary>
        private bool CanLaunchInfoSheetFromNavigationMenu(string groupId) => CanLaunchInfoSheet(groupId) && !viewController.Value.IsActiveViewBusy();

        private void RegisterWebInfoSheetCommand(string commandId)
        {
            RegisterCommand(new PhoenixCommand(_ => ExecuteShowWebInfoSheet(), _ => CanExecuteShowWebInfoSheet()) { Id = commandId });
        }

        /// <summary>
        /// Returns false when the active view is busy or no "OpenWebsite" command is registered;
        /// otherwise that command decides, given the link built from the localized format string
        /// and ShortMarketVersionSplit.
        /// </summary>
        private bool CanExecuteShowWebInfoSheet()
        {
            if (!viewController.Value.IsActiveViewBusy())
            {
                var command = GetCommand("OpenWebsite");
                if (command == null)
                {
                    return false;
                }
                var formatParameter = string.Format(PhoenixStringExtension.GetString("String.Shell.TaskPane.Task.ResourceCenter.Link.Format(major.minor)"), phoenixVersion.Value.ShortMarketVersionSplit);
                return command.CanExecute(formatParameter);
            }

            return false;
        }

        private void ExecuteShowWebInfoSheet()
        {
            if (!CanExecuteShowWebInfoSheet())
            {
                return;
            }
            // Built the same way as in CanExecuteShowWebInfoSheet, so the executed link matches
            // the one just checked.
            string commandArg = string.Format(
                PhoenixStringExtension.GetString("String.Shell.TaskPane.Task.ResourceCenter.Link.Format(major.minor)"),
                phoenixVersion.Value.ShortMarketVersionSplit);
            TryExecuteCommand("OpenWebsite", commandArg);
        }

        /// <summary>
        /// Every ready or not-ready change clears the tinnitus cache, because userFlowReady is one
        /// of its inputs.
        /// </summary>
        private void OnUserFlowReady(UserFlowReadyEvent e)
        {
            userFlowReady = e.IsReady;
            Invalidate();
        }

        private void OnNavigationChanged(NavigationChangedEvent e)
        {
            // Only a real step change invalidates, so repeated events for the same step cause no
            // recomputation or requery.
            if (e.OrganizerStep != currentOrganizerStep)
            {
                currentOrganizerStep = e.OrganizerStep;
                Invalidate();
            }
        }

        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            // Events for other fitting sessions are ignored; only the current session affects
            // tinnitus support.
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                Invalidate();
            }
        }

        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                Invalidate();
            }
        }

        private void OnSessionDataChanged(SessionDataChangedEvent e)
        {
            if (e.SessionId == fittingSupport.Value.SessionId)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Clears the cached result and asks the tinnitus command to requery. If that command is
        /// missing or is not a PhoenixCommand, the cast yields null and nothing is raised.
        /// </summary>
        private void Invalidate()
        {
            isTinnitusSupportedCache = null;
            (GetCommand("Launch_TinnitusChecklist") as PhoenixCommand)?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Null means "not yet computed since the last invalidation"; false is cached as well as
        /// true.
        /// </summary>
        private bool? isTinnitusSupportedCache;

        /// <summary>
        /// Computed at most once per invalidation. Thanks to short-circuiting, tinnitusSupport is
        /// only consulted when the user flow is ready and the step is neither "ClientStep" nor
        /// "FamilyStep"; for example, in "FamilyStep" the cache becomes false without calling it.
        /// </summary>
        private bool IsTinnitusSupported =>
            isTinnitusSupportedCache ?? (isTinnitusSupportedCache = userFlowReady
                                                                    && currentOrganizerStep != "ClientStep"
                                                                    && currentOrganizerStep != "FamilyStep"
                                                                    && tinnitusSupport.Value.IsTinnitusSupported(fittingSupport.Value.SessionId)).Value;

        /// <summary>
        /// Matches the predicate signature PhoenixCommand expects; the argument is ignored.
        /// </summary>
        private bool IsTinnitusChecklistAvailable(object e)
        {
            return IsTinnitusSupported;
        }
    }

    public abstract class PrintoutFilePathProviderBase : IPrintoutFilePathProvider
    {
        /// <summary>
        /// Static, so every subclass and instance shares one resolver, created on first lookup.
        /// </summary>
        private static readonly Lazy<ExternalResourceFilePathResolver> InfoSheetFileMap =
            new Lazy<ExternalResourceFilePathResolver>(
                () => new ExternalResourceFilePathResolver("Media/PDF/InfoSheetPdfMap.xml"));

        /// <summary>
        /// Subclasses supply the pair-accessories lookup, which receives the full set of style,
        /// fitting level and family parameters.
        /// </summary>
        protected abstract string GetPairAccessoriesInfoSheetFileName(string fileId, CultureInfo cultureInfo, string style, string fittingLevel, string familyName);

        public string GetPrintoutFilePath(string reportId, string locale, string style = null, string fittingLevel = null, string familyName = null)
        {
            try
            {
                // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name,
                // which the catch below does not handle.
                var id = (PrintoutId)Enum.Parse(typeof(PrintoutId), reportId);
                CultureInfo cultureInfo = null;
                try
                {
                    // A null locale becomes the empty string, which yields the invariant culture;
                    // an unknown name leaves cultureInfo null.
                    cultureInfo = CultureInfo.GetCultureInfo(locale ?? string.Empty);
                }
                catch (CultureNotFoundException)
                {
                    // Do nothing. Just use cultureinfo null
                }

                switch (id)
                {
                    case PrintoutId.CareAndMaintenance:
                        return GetInfoSheetFileName("CARE_AND_MAINTENANCE", cultureInfo, style, fittingLevel, familyName);
                    case PrintoutId.CommunicationStrategies:
                        // Uses the three-argument overload, so style and fittingLevel are ignored
                        // for this sheet.
                        return GetInfoSheetFileName("COMMUNICATION_STRATEGIES", cultureInfo, familyName);
                    case PrintoutId.PairAccessories:
                        return GetPairAccessoriesInfoSheetFileName("PAIR_ACCESSORIES", cultureInfo, style, fittingLevel, familyName);
                    case PrintoutId.TechnicalData:
                        return GetInfoSheetFileName("TECHNICAL_DATA", cultureInfo, style, fittingLevel, familyName);
                }
            }
            catch (KeyNotFoundException notFoundException)
            {
                // Only KeyNotFoundException from the lookups is logged and turned into a null
                // result.
                notFoundException.Logger<PrintoutFilePathProviderBase>().Error(string.Format(CultureInfo.InvariantCulture, "Specified printout was not mapped: {0}", reportId), notFoundException);
            }

            // Reached for parsed ids outside the four handled cases, or after a logged
            // KeyNotFoundException.
            return null;
        }

        protected static string GetInfoSheetFileName(string fileId, CultureInfo cultureInfo, string style, string fittingLevel, string familyName)
        {
            return InfoSheetFileMap.Value.GetFileName(fileId, cultureInfo, style, fittingLevel, familyName);
        }

        protected static string GetInfoSheetFileName(string fileId, CultureInfo cultureInfo, string familyName)
        {
            return InfoSheetFileMap.Value.GetFileName(fileId, cultureInfo, familyName);
        }
    }
}

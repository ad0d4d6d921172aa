/*
 * Connects a WiX bootstrapper application to the Burn engine and turns engine callbacks into
 * bundle package state, a single FinalResult code and higher-level events for the user interface.
 * The constructor subscribes to detect, plan, cache, apply, progress and shutdown events and seeds
 * log and install-folder values. CreateConfigurationAndLoadResources, CreateCommandLineHandler and
 * then Initialize must run before detection, because the handlers use MyConfigurationModel,
 * commandLineHandler and BundleData. Detection records package and related-bundle state, and
 * OnDetectComplete either plans at once (silent or passive runs) or hands over to the UI.
 * OnPlanBegin validates and writes Burn variables, OnPlanComplete starts Apply, and
 * OnApplyComplete derives the final outcome, while progress handlers share lockObj and the
 * Cancelled flag to stop the engine.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WixToolset.BootstrapperApplicationApi;
using Phoenix.Bootstrapper.Helper;
using Phoenix.Mvvm;

namespace Phoenix.Bootstrapper
{
    /// <summary>
    /// Implements ILog by forwarding to the engine log, so the configuration and helper code can
    /// write into the bundle log through this model.
    /// </summary>
    public class MainModel : ILog
    {
        /// <summary>
        /// Set when the "Base" package reports the RollbackCleanup action start and cleared by that
        /// package's next message; read and written only under lockObj.
        /// </summary>
        public bool LongStepRunning;
        /// <summary>
        /// Path of the main bundle log; OnShutdown opens it in UI runs when ShowInstallationLogFile
        /// is set.
        /// </summary>
        public string MainLogFile;
        public string WorkingFolder;

        /// <summary>
        /// Built in Initialize from the application manifest; the detect, plan, cache and execute
        /// handlers update its packages in place.
        /// </summary>
        public Bundle BundleData;

        /// <summary>
        /// Serialises the MSI message and progress handlers so that LongStepRunning changes and the
        /// forwarded events do not interleave.
        /// </summary>
        private readonly object lockObj = new object();

        // BA variables in the manifest
        private const string BurnBundleInstallDirectoryVariable = "InstallFolder";
        /// <summary>
        /// Receives the parent folder of the install location whenever InstallLocation changes.
        /// </summary>
        private const string BurnBundleBaseDirectoryVariable = "BaseFolder";
        private const string BurnBundleLayoutDirectoryVariable = "WixBundleLayoutDirectory";
        private const string BurnBundleVersionVariable = "WixBundleVersion";
        /// <summary>
        /// Read to choose the brand configuration and written back in OnPlanBegin with the customer
        /// name the configuration settled on.
        /// </summary>
        public const string BurnVariableCustomerName = "CustomerName";
        public const string BurnVariableReleaseName = "ReleaseName";
        /// <summary>
        /// Package status compared in OnExecutePackageComplete; in a UI run a match offers the user
        /// Retry or Cancel.
        /// </summary>
        private const int ErrorInstallAlreadyRunning = -2147023278;
        /// <summary>
        /// Holds the main log, followed by a per-package log and rollback log path for each package
        /// planned to execute. Entries can be empty when a variable is unset; CopyLogFiles filters
        /// those out.
        /// </summary>
        public List<string> LogFiles = new List<string>();
        /// <summary>
        /// Created by CreateCommandLineHandler and read by Initialize, OnDetectComplete and
        /// OnPlanBegin, so it has to exist before any of them runs.
        /// </summary>
        public CommandLineHandler commandLineHandler;
        /// <summary>
        /// Backing field for InstallLocation; the constructor assigns it directly so the Burn
        /// folder variables are not rewritten at startup.
        /// </summary>
        private string installLocation;
        private string market;

        /// <summary>
        /// Detect handlers are removed again in OnDetectComplete and OnApplyComplete removes
        /// itself, while the remaining subscriptions stay for the model's lifetime.
        /// </summary>
        public MainModel(FittingBA bootstrapper)
        {
            Bootstrapper = bootstrapper;
            Bootstrapper.DetectRelatedBundle += OnDetectRelatedBundle;
            Bootstrapper.DetectRelatedMsiPackage += OnDetectRelatedMsiPackage;
            Bootstrapper.DetectPackageBegin += OnDetectPackageBegin;
            Bootstrapper.DetectPackageComplete += OnDetectPackageComplete;
            Bootstrapper.DetectBegin += OnDetectBegin;
            Bootstrapper.DetectComplete += OnDetectComplete;
            Bootstrapper.PlanBegin += OnPlanBegin;
            Bootstrapper.PlanRelatedBundle += OnPlanRelatedBundle;
            Bootstrapper.PlanPackageBegin += OnPlanPackageBegin;
            Bootstrapper.PlannedPackage += OnPlannedPackage;
            Bootstrapper.PlanPackageComplete += OnPlanPackageComplete;
            Bootstrapper.PlanComplete += OnPlanComplete;
            Bootstrapper.CacheVerifyComplete += OnCacheVerifyComplete;
            Bootstrapper.CacheAcquireResolving += OnCacheAcquireResolving;
            Bootstrapper.ApplyBegin += OnApplyBegin;
            Bootstrapper.ExecutePackageBegin += OnExecutePackageBegin;
            Bootstrapper.ExecutePackageComplete += OnExecutePackageComplete;
            Bootstrapper.ApplyComplete += OnApplyComplete;
            Bootstrapper.Shutdown += OnShutdown;
            Bootstrapper.Progress += OnProgress;
            Bootstrapper.ExecuteProgress += OnExecuteProgress;
            Bootstrapper.ExecuteMsiMessage += OnExecuteMsiMessageChanged;
            Bootstrapper.CachePackageComplete += OnCachePackageComplete;

            State = InstallState.Initializing;

            // Init non-bundle members
            MainLogFile = GetBurnVariable("WixBundleLog");
            // GetBurnVariable returns an empty string when WixBundleLog is unset, and CopyLogFiles
            // skips such an entry.
            LogFiles.Add(MainLogFile);

            // Bypasses the InstallLocation setter; a target path from the command line goes
            // through the setter later in Initialize.
            installLocation = GetBurnVariable(BurnBundleInstallDirectoryVariable);
            // Compared against related bundles in OnDetectComplete to detect a newer installed
            // version.
            Version = Bootstrapper.Engine.GetVariableVersion(BurnBundleVersionVariable);
        }

        public void Log(LogLevel level, string message)
        {
            Bootstrapper.Engine.Log(level, message);
        }

        public ConfigurationModel MyConfigurationModel { get; set; }

        // Off Windows (Mono) there is no system directory; the root of the current directory stands for the system drive.
        public static string SystemRootName => new DirectoryInfo(string.IsNullOrEmpty(Environment.SystemDirectory) ? Path.GetPathRoot(Environment.CurrentDirectory) : Environment.SystemDirectory).Root.ToString();
        /// <summary>
        /// Root of InstallLocation, for example "D:\Apps\Product" gives "D:\".
        /// </summary>
        public string InstallRootName => new DirectoryInfo(InstallLocation).Root.ToString();
        /// <summary>
        /// Compared case-insensitively, so "C:\" and "c:\" count as the same drive.
        /// </summary>
        public bool InstallDriveIsSystem => SystemRootName.Equals(InstallRootName, StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Passed to Engine.Apply as the parent window for the apply phase.
        /// </summary>
        public IntPtr ViewWindowHandle { get; set; }

        /// <summary>
        /// Describes the medium the bundle was started from: a UNC original source gives Network,
        /// otherwise the drive whose root matches the source path gives its DriveType. A missing
        /// source, an unmatched drive or any exception (which is logged) gives Unknown. For example
        /// "E:\setup.exe" on an optical drive yields "CDRom". OnPlanBegin uses the result for the
        /// MediaType variable.
        /// </summary>
        public string GetDriveType()
        {
            try
            {
                var origialSource = GetBurnVariable("WixBundleOriginalSource");
                if (!string.IsNullOrEmpty(origialSource))
                {
                    if (Uri.TryCreate(origialSource, UriKind.Absolute, out var sourceUri) && sourceUri.IsUnc)
                        return DriveType.Network.ToString();

                    // Path.GetPathRoot("E:\setup.exe") returns "E:\", which has the same form as
                    // DriveInfo.Name.
                    var drive =
                        DriveInfo.GetDrives()
                            .FirstOrDefault(d => d.Name.Equals(Path.GetPathRoot(origialSource),
                                StringComparison.InvariantCultureIgnoreCase));
                    if (drive != null)
                        return drive.DriveType.ToString();
                }
            }
            catch (Exception ex)
            {
                Log(LogLevel.Standard, string.Format("Could not get drive type: {0}", ex));
            }
            return DriveType.Unknown.ToString();
        }

        /// <summary>
        /// Returns the free bytes of the ready drive whose name matches case-insensitively, or -1
        /// when no ready drive matches; MissingDiskSpace then counts that drive as short by the
        /// required size plus one byte.
        /// </summary>
        public static long GetTotalFreeSpace(string driveName)
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && drive.Name.Equals(driveName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return drive.TotalFreeSpace;
                }
            }
            return -1;
        }

        /// <summary>
        /// Sums PackageSize over packages that are checked or requested Present and not already
        /// Present. For example, two selected packages of 100 and 50 bytes where the second is
        /// already Present give 100. Returns 0 before BundleData exists.
        /// </summary>
        public long GetTotalDiskUseForInstallation()
        {
            long totalSize = 0;
            if (BundleData != null)
            {
                foreach (var pkg in BundleData.BundlePackages)
                {
                    if (pkg.DefaultChecked || pkg.RequestedInstallState == RequestState.Present)
                    {
                        if (pkg.CurrentInstallState != PackageState.Present)
                        {
                            totalSize += pkg.PackageSize;
                        }
                    }
                }
            }
            return totalSize;
        }

        /// <summary>
        /// When the install drive is the system drive, that drive must hold twice the required
        /// size; otherwise the install drive needs the size and the system drive needs it as well.
        /// For example, 10 GB required, installing on C: with 15 GB free gives missingOnSystemDrive
        /// = 20 - 15 = 5 GB, and the method returns true. A negative output is spare space, not a
        /// shortfall.
        /// </summary>
        public bool MissingDiskSpace(out long missingOnSystemDrive, out long missingOnInstallDrive)
        {
            long diskSpaceRequired = GetTotalDiskUseForInstallation();
            long freeSpace = GetTotalFreeSpace(SystemRootName);

            missingOnInstallDrive = InstallDriveIsSystem ? 0 : diskSpaceRequired - GetTotalFreeSpace(InstallRootName);
            missingOnSystemDrive = InstallDriveIsSystem ? diskSpaceRequired * 2 - freeSpace : diskSpaceRequired - freeSpace;

            return missingOnSystemDrive > 0 || missingOnInstallDrive > 0;
        }

        /// <summary>
        /// Builds the brand configuration for the CustomerName variable and loads resources in the
        /// best language available for the request. On failure it logs, asks the user, and choosing
        /// Cancel sets ShowInstallationLogFile so OnShutdown opens the main log; FinalResult
        /// becomes General and false is returned.
        /// </summary>
        public bool CreateConfigurationAndLoadResources(string language)
        {
            try
            {
                MyConfigurationModel = new Phoenix.BrandBootstrapper.BrandConfigurationModel(
                    GetBurnVariable(BurnVariableCustomerName), new BootstrapLogWrapper(Bootstrapper.Engine));
                MyConfigurationModel.LoadResources(MyConfigurationModel.GetBestPossibleLanguage(language));
                return true;
            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, "Could not load resources: " + ex);
                if (DialogResult.Cancel ==
                    MessageBox.Show("We encountered a problem during the installation." + Environment.NewLine +
                                    Environment.NewLine + "Click CANCEL to see the installation log.", "INSTALLER MUST CLOSE",
                        MessageBoxButtons.OKCancel))
                    ShowInstallationLogFile = true;
                FinalResult = ErrorCode.General;
                return false;
            }
        }

        /// <summary>
        /// Only arguments Burn did not recognise reach CommandLineHandler; invalid user settings
        /// set FinalResult to General without stopping startup.
        /// </summary>
        public void CreateCommandLineHandler()
        {
            commandLineHandler =
                new CommandLineHandler(Bootstrapper.Command.ParseCommandLine().UnknownCommandLineArgs,
                    new BootstrapLogWrapper(Bootstrapper.Engine));
            if (commandLineHandler.ErrorUserSettings)
                FinalResult = ErrorCode.General;
        }

        /// <summary>
        /// Records the launch action, builds BundleData, lets the configuration apply customer
        /// settings, resolves the market and applies a valid command-line target path. A failure
        /// building the bundle is logged and sets General, and the method continues with the
        /// remaining steps.
        /// </summary>
        public void Initialize()
        {
            RequestedAction = Bootstrapper.Command.Action;

            try
            {
                BundleData = new Bundle(Bootstrapper.BAManifest, MyConfigurationModel.PackagesSettings);
            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, "Could not initialize bundle. " + ex);
                FinalResult = ErrorCode.General;
            }

            MyConfigurationModel.ConfigureCustomer(BundleData, commandLineHandler);

            Market = ValidOrDefaultMarket(commandLineHandler.Market);

            // Assigning through the setter also updates InstallFolder and BaseFolder in the
            // engine.
            if (UserSettings.ValidateDirectory(commandLineHandler.TargetPath))
                InstallLocation = commandLineHandler.TargetPath;
        }

        /// <summary>
        /// Any display mode other than Full or Passive, for example None or Embedded, counts as
        /// silent.
        /// </summary>
        public bool RunningSilent => Bootstrapper.Command.Display != Display.Full &&
                                     Bootstrapper.Command.Display != Display.Passive;

        public bool RunningPassive => Bootstrapper.Command.Display == Display.Passive;

        public bool SingleMsiInstalled => !string.IsNullOrEmpty(GetBurnVariable("SingleMsiVersion")) &&
                                          !GetBurnVariable("SingleMsiVersion").Equals("0.0.0.0");

        #region List properties

        public LaunchAction RequestedAction { get; set; }

        public event EventHandler<ExecuteProgressEventArgs> ExecuteProgressChanged;
        public event EventHandler<ProgressEventArgs> ProgressChanged;
        public event EventHandler<ExecutePackageStartedEventArgs> ExecutePackageStarted;
        public event EventHandler<InstallationFinishedEventArgs> InstallationFinished;
        public event EventHandler<EventArgs> InstallationStarted;
        /// <summary>
        /// Raised under lockObj when the "Base" package starts RollbackCleanup; LongStepEnding
        /// follows on that package's next message.
        /// </summary>
        public event EventHandler<ExecuteMsiMessageEventArgs> LongStepStarting;
        public event EventHandler<ExecuteMsiMessageEventArgs> LongStepEnding;
        /// <summary>
        /// Raised only in UI runs, at the end of OnDetectComplete, after any failure result has
        /// already been reported.
        /// </summary>
        public event EventHandler<EventArgs> DetectionPhaseFinshed;

        /// <summary>
        /// Rollback is true when the engine reports that the package should not execute forward.
        /// </summary>
        public class ExecutePackageStartedEventArgs : EventArgs
        {
            public string PackageId { get; set; }
            public bool Rollback { get; set; }
        }

        public class InstallationFinishedEventArgs : EventArgs
        {
            public InstallFinalState State { get; set; }
            /// <summary>
            /// In OnApplyComplete this is a deferred query, so package results are read when a
            /// subscriber enumerates it.
            /// </summary>
            public IEnumerable<PackageResult> FeatureResults { get; set; }
            public ErrorCode InstallResult { get; set; }
        }

        /// <summary>
        /// Result is Present for a package whose recorded error code is 0 and Absent otherwise.
        /// </summary>
        public class PackageResult
        {
            public string Id { get; set; }
            public PackageState Result { get; set; }
        }
        #endregion

        #region properties

        /// <summary>
        /// OnDetectComplete treats any negative value as a failure; OnPlanBegin resets it to
        /// Success at the start of each plan.
        /// </summary>
        public ErrorCode FinalResult { get; set; }
        /// <summary>
        /// Set by Cancel; the progress and MSI message handlers hand it back to the engine as a
        /// cancel, and OnPlanComplete skips Apply while it is set.
        /// </summary>
        public bool Cancelled { get; set; }
        /// <summary>
        /// OnShutdown turns this into a Restart shutdown action.
        /// </summary>
        public bool RestartAccepted { get; set; }
        public bool ShowInstallationLogFile { get; set; }

        /// <summary>
        /// Moves Initializing to Applying in OnApplyBegin and to Finalizing in OnApplyComplete;
        /// Cancel uses it to decide whether to exit at once.
        /// </summary>
        public InstallState State { get; set; }

        public FittingBA Bootstrapper { get; private set; }

        public string Version { get; private set; }
        #endregion


        #region BA variables

        /// <summary>
        /// Backed directly by the engine variable, so the value is re-read and re-formatted on
        /// every access.
        /// </summary>
        public string LayoutDirectory
        {
            get { return GetBurnVariable(BurnBundleLayoutDirectoryVariable); }
            set { SetBurnVariable(BurnBundleLayoutDirectoryVariable, value); }
        }

        /// <summary>
        /// Writes the engine variables only when the value changes. BaseFolder becomes the parent
        /// folder, for example "C:\Apps\Product" gives "C:\Apps"; a drive root such as "D:\" has no
        /// parent and becomes its own BaseFolder.
        /// </summary>
        public string InstallLocation
        {
            get { return installLocation; }
            set
            {
                if (installLocation != value)
                {
                    installLocation = value;
                    SetBurnVariable(BurnBundleInstallDirectoryVariable, value);

                    var info = new DirectoryInfo(value);
                    var parent = info.Parent;
                    if (parent == null)
                        parent = info;
                    SetBurnVariable(BurnBundleBaseDirectoryVariable, parent.FullName);
                }
            }
        }

        public string WixBundleProviderKey => GetBurnVariable("WixBundleProviderKey");

        /// <summary>
        /// Null names are ignored; the value is passed with the engine's formatted flag set to
        /// true.
        /// </summary>
        public void SetBurnVariable(string variableName, string value)
        {
            if (variableName != null)
                Bootstrapper.Engine.SetVariableString(variableName, value, true);
        }

        /// <summary>
        /// Returns the value run through the engine's FormatString, so references in it are
        /// expanded; a missing or empty variable gives an empty string.
        /// </summary>
        public string GetBurnVariable(string variableName)
        {
            if (Bootstrapper.Engine.ContainsVariable(variableName))
            {
                var value = Bootstrapper.Engine.GetVariableString(variableName);
                if (!string.IsNullOrEmpty(value))
                    return Bootstrapper.Engine.FormatString(value);
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike InstallLocation, the setter writes MarketSelection on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        public string Market
        {
            get { return market; }
            set
            {
                market = value;
                SetBurnVariable("MarketSelection", market);
            }
        }

        /// <summary>
        /// Case-insensitive lookup in the configured markets; false for a null or empty name or
        /// when the configuration has no market list.
        /// </summary>
        internal bool ValidateMarket(string market)
        {
            if (!string.IsNullOrEmpty(market))
                return MyConfigurationModel.AvailableMarkets?.Contains(market, StringComparer.InvariantCultureIgnoreCase) ==
                       true;
            return false;
        }

        /// <summary>
        /// Chooses the first that applies: the requested market (returned in the list's own
        /// casing), the only available market, the machine's current location, the manufacturer's
        /// market, and finally the configured default. For example, a request "de" with "DE" in the
        /// list returns "DE".
        /// </summary>
        public string ValidOrDefaultMarket(string market)
        {
            if (ValidateMarket(market))
                return MyConfigurationModel.AvailableMarkets.First(m =>
                    m.Equals(market, StringComparison.InvariantCultureIgnoreCase));

            if (MyConfigurationModel.AvailableMarkets.Count() == 1)
                return MyConfigurationModel.AvailableMarkets.First();

            var regionAndLanguage = RegionAndLanguage.GetMachineCurrentLocation();

            if (ValidateMarket(regionAndLanguage))
                return regionAndLanguage;
            // Reached with null when the machine location could not be read, and the fallback
            // continues.
            if (regionAndLanguage == null)
            {
                Log(LogLevel.Standard, "Cound not get Country or region from Windows settings.");
            }
            var manufacturerDefaultMarket = MyConfigurationModel.ManufacturerInfo?.MarketName;
            if (ValidateMarket(manufacturerDefaultMarket))
                return manufacturerDefaultMarket;
            Log(LogLevel.Standard, "No valid market could be found, default is used.");

            return MyConfigurationModel.DefaulMarketName;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Copies every listed log that exists into the all-users log folder, overwriting files
        /// with the same name; the first exception ends the copy and is only logged.
        /// </summary>
        public void CopyLogFiles()
        {
            try
            {

                // The query is deferred, so existence is checked while iterating, after the target
                // folder has been created.
                var files = LogFiles.Where(n => !string.IsNullOrEmpty(n)).Select(f => new FileInfo(f)).Where(f => f.Exists);

                Directory.CreateDirectory(MyConfigurationModel.LogFilesAllUsersFolder);
                foreach (var file in files)
                {                    
                    file.CopyTo(Path.Combine(MyConfigurationModel.LogFilesAllUsersFolder, file.Name), true);
                }

            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, "Copy logfiles failed: " + ex);
            }
        }

        #endregion

        #region PhoenixSetup.BundleManifest events

        /// <summary>
        /// Stores the engine's chosen acquire action on the package whose id equals the payload id;
        /// other payloads are ignored.
        /// </summary>
        private void OnCacheAcquireResolving(object sender, CacheAcquireResolvingEventArgs e)
        {
            var package = BundleData.GetPackage(e.PayloadId);
            if (package != null)
            {
                package.Handling.AcquireOperation = e.Action;
            }
        }

        /// <summary>
        /// Status 0 marks the acquire as successful; any other status also marks execution as
        /// failed and keeps that status as the package's error code.
        /// </summary>
        private void OnCachePackageComplete(object sender, CachePackageCompleteEventArgs e)
        {
            var package = BundleData.GetPackage(e.PackageId);
            package.Handling.AcquireSuccess = e.Status == 0;
            if (!package.Handling.AcquireSuccess)
            {
                package.Handling.ExecutedSuccess = false;
            }
            package.Handling.ErrorCode = e.Status;
        }

        /// <summary>
        /// Records the outcome only when the engine will not retry verification, so a retried check
        /// does not leave an interim failure on the package.
        /// </summary>
        private void OnCacheVerifyComplete(object sender, CacheVerifyCompleteEventArgs e)
        {
            var package = BundleData.GetPackage(e.PayloadId);
            if (package != null && e.Action != BOOTSTRAPPER_CACHEVERIFYCOMPLETE_ACTION.RetryVerification)
            {
                package.Handling.AcquireSuccess = e.Status == 0;
                if (!package.Handling.AcquireSuccess)
                {
                    package.Handling.ExecutedSuccess = false;
                }
                package.Handling.ErrorCode = e.Status;
            }
        }

        /// <summary>
        /// Copies the logs first, then opens the main log in non-silent runs when the user asked
        /// for it; a restart the user accepted replaces the shutdown action.
        /// </summary>
        private void OnShutdown(object sender, ShutdownEventArgs e)
        {
            Log(LogLevel.Standard, "OnShutdown: " + e.Action);
            CopyLogFiles();

            if (!RunningSilent && ShowInstallationLogFile && File.Exists(MainLogFile))
                Process.Start(MainLogFile);

            if (RestartAccepted)
                e.Action = BOOTSTRAPPER_SHUTDOWN_ACTION.Restart;
        }
        /// <summary>
        /// Help stops detection at once. Repair and Modify are allowed only when the engine reports
        /// an ARP resume, otherwise detection is cancelled with a General result.
        /// </summary>
        private void OnDetectBegin(object sender, DetectBeginEventArgs e)
        {
            if (RequestedAction == LaunchAction.Help)
                e.Cancel = true;
            else if (RequestedAction == LaunchAction.Repair || RequestedAction == LaunchAction.Modify)
            {
                if (Bootstrapper.Command.Resume != ResumeType.Arp)
                {
                    Log(LogLevel.Standard, string.Format("ERROR: Cannot {0} if nothing is installed", RequestedAction));
                    FinalResult = ErrorCode.General;
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Stores the related product code and version on the matching package, and a private-label
        /// package id also sets the customer name.
        /// </summary>
        private void OnDetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e)
        {
            Log(LogLevel.Standard, "Related Package Id: " + e.PackageId);
            var package = BundleData.GetPackage(e.PackageId);
            if (package != null)
            {
                package.RelatedProductCode = e.ProductCode;
                package.RelatedVersion = e.Version;

                if (MyConfigurationModel.IsPrivateLabel(e.PackageId))
                {
                    MyConfigurationModel.SetCustomerNameFromPackageId(e.PackageId);
                }
            }
        }

        /// <summary>
        /// Every detected related bundle is appended, with its product code kept as BundleId for
        /// lookup in OnPlanRelatedBundle.
        /// </summary>
        private void OnDetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            Log(LogLevel.Standard,
                string.Format("Detected BundleTag: {0} and Version: {1}, RelationType: {2}", e.BundleTag, e.Version,
                    e.RelationType));
            BundleData.RelatedBundles.Add(new RelatedBundle() { BundleId = e.ProductCode, Version = e.Version });
        }

        /// <summary>
        /// In silent runs a package flagged SilentPrerequisite whose InstallCondition evaluates
        /// true cancels detection with PrerequisiteNotSatisfied.
        /// </summary>
        private void OnDetectPackageBegin(object sender, DetectPackageBeginEventArgs e)
        {
            var package = BundleData.GetPackage(e.PackageId);
            if (package != null)
            {
                if (RunningSilent && package.SilentPrerequisite && !string.IsNullOrEmpty(package.InstallCondition) &&
                    Bootstrapper.Engine.EvaluateCondition(package.InstallCondition))
                {
                    e.Cancel = true;
                    FinalResult = ErrorCode.PrerequisiteNotSatisfied;
                    Log(LogLevel.Standard, "Error: Silent prerequisite package '" + package.Id + "' is absent");
                }
            }
        }

        /// <summary>
        /// Records each package's detected state. For optional packages, an ARP resume checks them
        /// when installed under this bundle's provider key, and an upgrade checks them from the
        /// related bundles unless ForceDefault is set. A non-optional package already Present and
        /// of private label sets the customer name.
        /// </summary>
        private void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            var package = BundleData.GetPackage(e.PackageId);
            if (package != null)
            {
                package.CurrentInstallState = e.State;

                if (package.Optional)
                {
                    if (Bootstrapper.Command.Resume == ResumeType.Arp)
                        BundleData.SetDefaultChecked(package, package.HasBeenInstalled(WixBundleProviderKey));
                    else
                    {
                        if (BundleData.UpgradingRelatedBundle)
                        {
                            if (package.ForceDefault == false)
                                BundleData.SetDefaultChecked(package, package.HasBeenInstalled(BundleData.RelatedBundles ));
                        }
                    }
                }
                else
                {
                    if (e.State == PackageState.Present)
                    {
                        if (MyConfigurationModel.IsPrivateLabel(e.PackageId))
                            MyConfigurationModel.SetCustomerNameFromPackageId(e.PackageId);
                    }
                }
            }
        }

        /// <summary>
        /// Detect handlers are removed here, so a later detection pass would not update BundleData
        /// or repeat these checks.
        /// </summary>
        private void OnDetectComplete(object sender, DetectCompleteEventArgs e)
        {
            Bootstrapper.DetectBegin -= OnDetectBegin;
            Bootstrapper.DetectRelatedBundle -= OnDetectRelatedBundle;
            Bootstrapper.DetectRelatedMsiPackage -= OnDetectRelatedMsiPackage;
            Bootstrapper.DetectPackageBegin -= OnDetectPackageBegin;
            Bootstrapper.DetectPackageComplete -= OnDetectPackageComplete;
            Bootstrapper.DetectComplete -= OnDetectComplete;

            // Checks run only for a non-embedded Install, and the first check that fails decides
            // FinalResult because the chain is ordered.
            if (Bootstrapper.Command.Display != Display.Embedded)
            {
                if (RequestedAction == LaunchAction.Install)
                {
                    if (BundleData.RelatedBundleTooOld(MyConfigurationModel.OldestUpgradebleVersion))
                    {
                        FinalResult = ErrorCode.UpgradeBlocked;
                        Log(LogLevel.Standard, "Cannot upgrade from " + BundleData.RelatedBundleVersion + " to this version");
                    }
                    else if (BundleData.RelatedBundleIsNewer(Version))
                    {
                        FinalResult = ErrorCode.NewerVersionDetected;
                        Log(LogLevel.Standard, "Newer Installation detected: " + BundleData.RelatedBundleVersion);
                    }
                    else if (MyConfigurationModel.IllegalUpgrade())
                    {
                        if (BundleData.UpgradingRelatedBundle)
                        {
                            FinalResult = ErrorCode.UnknownCustomer;
                            Log(LogLevel.Standard, "Version conflict: Already installed Customer is unknown or no longer supported");
                        }
                        else
                        {
                            FinalResult = ErrorCode.UpgradeDisallowed;
                            Log(LogLevel.Standard, "Version conflict: You cannot upgrade/change current Customer to '"+ MyConfigurationModel.CustomerName +"'");
                        }

                    }
                    else if (SingleMsiInstalled)
                    {
                        FinalResult = ErrorCode.UpgradeDisallowed;
                        Log(LogLevel.Standard, "Version conflict: Single Msi installation already present");
                    }
                    else if (BundleData.BundleConditions.Exists(c => !Bootstrapper.Engine.EvaluateCondition(c.Condition)))
                    {
                        FinalResult = ErrorCode.InstallConditionFailed;
                        Log(LogLevel.Standard, "Condition failed: " +
                                               BundleData.BundleConditions.FirstOrDefault(c =>
                                                   !Bootstrapper.Engine.EvaluateCondition(c.Condition))?.Message);
                    }
                    else if (MyConfigurationModel.IsArm64())
                    {
                        FinalResult = ErrorCode.InstallConditionFailed;
                        Log(LogLevel.Standard,
                            "Condition failed: The ARM processor is not supported");
                    }

                }

            }

            // Command-line choices are applied after detection, so they override the defaults
            // OnDetectPackageComplete set from installed state.
            if (commandLineHandler.InstallSoftwareUpdater != null)
                BundleData.SetDefaultChecked("SoftwareUpdater", commandLineHandler.InstallSoftwareUpdater.GetValueOrDefault());
            if (commandLineHandler.InstallSoundStudio != null)
                BundleData.SetDefaultChecked("SoundStudio", commandLineHandler.InstallSoundStudio.GetValueOrDefault());

            // Silent and passive runs plan without the UI; a failed detection or a negative
            // FinalResult exits, except for Uninstall, which still goes on to plan.
            if (RunningSilent || RunningPassive)
            {
                if (MyConfigurationModel.RequiresCustomerCode)
                {
                    FinalResult = ErrorCode.IllegalCustomerCode;
                    Log(LogLevel.Error, "Illegal CustomerCode");
                }
                if (RequestedAction != LaunchAction.Uninstall)
                {
                    if (e.Status < 0 || (int) FinalResult < 0)
                    {
                        Exit();
                        return;
                    }
                }

                PlanAction(RequestedAction);
            }
            else
            {
                // In UI runs a failure is reported straight away (Help counts as Success), Layout
                // plans at once, and other actions wait for the UI to call PlanAction.
                if (e.Status < 0 || (int) FinalResult < 0)
                {
                    InstallationFinished(this,
                        new InstallationFinishedEventArgs
                        {
                            State =
                                RequestedAction == LaunchAction.Help
                                    ? InstallFinalState.Success
                                    : InstallFinalState.Failed,
                            FeatureResults = new List<PackageResult>(),
                            InstallResult = FinalResult
                        });
                }
                else
                {
                    if (RequestedAction == LaunchAction.Layout)
                        PlanAction(LaunchAction.Layout);
                }
                DetectionPhaseFinshed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only messages from the "Base" package drive the long-step events: an ActionStart for
        /// RollbackCleanup starts one and any other message ends one that is running. Returning
        /// Cancel passes a user cancellation to the engine.
        /// </summary>
        private void OnExecuteMsiMessageChanged(object sender, ExecuteMsiMessageEventArgs e)
        {
            lock (lockObj)
            {
                if (e.PackageId.Equals("Base", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (e.MessageType == InstallMessage.ActionStart &&
                        e.Data[0].Equals("RollbackCleanup", StringComparison.InvariantCultureIgnoreCase))
                    {
                        LongStepRunning = true;
                        LongStepStarting?.Invoke(this, e);
                    }
                    else
                    {
                        if (LongStepRunning)
                        {
                            LongStepRunning = false;
                            LongStepEnding?.Invoke(this, e);
                        }
                    }
                }

                if (Cancelled)
                {
                    e.Result = Result.Cancel;
                }
            }
        }

        /// <summary>
        /// Forwards overall progress to the UI and answers with a cancel once Cancelled is set.
        /// </summary>
        private void OnProgress(object sender, ProgressEventArgs e)
        {
            lock (lockObj)
            {
                ProgressChanged?.Invoke(this, e);

                if (Cancelled)
                {
                    e.Cancel = true;
                }
            }
        }

        private void OnExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            lock (lockObj)
            {
                ExecuteProgressChanged?.Invoke(this, e);

                // An embedded bundle also reports progress to the engine that launched it.
                if (Bootstrapper.Command.Display == Display.Embedded)
                {
                    Bootstrapper.Engine.SendEmbeddedProgress(e.ProgressPercentage, e.OverallPercentage);
                }

                if (Cancelled)
                {
                    e.Cancel = true;
                }
            }
        }

        #endregion

        #region IBAController members

        /// <summary>
        /// The action is stored first, so the plan and apply handlers that follow see the action
        /// actually planned.
        /// </summary>
        public void PlanAction(LaunchAction action)
        {
            RequestedAction = action;
            Bootstrapper.Engine.Plan(action);
        }

        /// <summary>
        /// Ends the dispatcher loop that runs the bootstrapper application.
        /// </summary>
        public void Exit()
        {
            Log(LogLevel.Standard, "Exit: InvokeShutdown");
            FittingBA.BootstrapperDispatcher.InvokeShutdown();
        }

        /// <summary>
        /// During Applying the engine is not stopped here; the flag is returned through the
        /// progress and message callbacks so the engine can wind down before exiting.
        /// </summary>
        public void Cancel()
        {
            FinalResult = ErrorCode.Cancelled;
            Cancelled = true;
            if (State != InstallState.Applying)
                Exit();
        }

        #endregion

        #region BootstrapperApplication events

        /// <summary>
        /// Resets FinalResult, validates the layout folder for Layout (the current directory is
        /// used when none is set), and otherwise checks for blocking applications and free disk
        /// space. Missing space cancels only silent and passive runs. InstallationStarted is raised
        /// even when the plan was cancelled, and the language, customer and media variables are
        /// written afterwards.
        /// </summary>
        private void OnPlanBegin(object sender, PlanBeginEventArgs e)
        {
            FinalResult = ErrorCode.Success;
            if (RequestedAction == LaunchAction.Layout)
            {
                if (string.IsNullOrEmpty(LayoutDirectory))
                    LayoutDirectory = Directory.GetCurrentDirectory();
                else if (!UserSettings.ValidateDirectory(LayoutDirectory))
                {
                    FinalResult = ErrorCode.IllegalLayoutPath;
                    Log(LogLevel.Standard, "Illegal layout path: " + LayoutDirectory);
                    e.Cancel = true;
                }
            }
            else
            {
                if (Bootstrapper.Command.Display != Display.Embedded)
                {
                    if (MyConfigurationModel.IsAnotherApplicationBlocking())
                    {
                        FinalResult = ErrorCode.OtherInstanceRunning;
                        Log(LogLevel.Standard, "An application is blocking the installer.");
                        e.Cancel = true;
                    }
                    else
                    {
                        if (MissingDiskSpace(out var missingOnSystemDrive, out var missingOnInstallDrive))
                        {
                            if (RunningSilent || RunningPassive)
                            {
                                FinalResult = ErrorCode.NotEnoughDiskspace;
                                Log(LogLevel.Standard, string.Format("Missing disk space: System: {0}, other: {1}", missingOnSystemDrive, missingOnInstallDrive));
                                e.Cancel = true;
                            }
                        }
                    }
                }
            }
            InstallationStarted?.Invoke(this, EventArgs.Empty);
            if (RequestedAction == LaunchAction.Modify)
            {
                MyConfigurationModel.SaveMarketIfChanged(Market);
            }
            // A command-line language that does not match any configured language falls back to
            // the manufacturer's selected language before the best available language is chosen.
            var bestLanguge = ConfigurationModel.IsMatch(MyConfigurationModel.AllLanguages, commandLineHandler.Language)
                          ?? MyConfigurationModel.ManufacturerInfo.SelectedLanguage;
            var language = MyConfigurationModel.GetBestPossibleLanguage(bestLanguge);
            SetBurnVariable("DefaultLanguage", language);
            SetBurnVariable(BurnVariableCustomerName, MyConfigurationModel.CustomerName);

            // The media type is recomputed for Install or when the stored value is empty or "Dev",
            // with a command-line value taking precedence over the detected drive type.
            var mediaType = MyConfigurationModel.ManufacturerInfo.MediaType;
            if (RequestedAction == LaunchAction.Install || string.IsNullOrEmpty(mediaType) ||
                mediaType.Equals("Dev",StringComparison.InvariantCultureIgnoreCase))
                mediaType = string.IsNullOrEmpty(commandLineHandler.MediaType) ? GetDriveType() : commandLineHandler.MediaType;
            SetBurnVariable("MediaType", mediaType);
        }

        /// <summary>
        /// A related bundle whose version the configuration marks as uninstallable is planned with
        /// state None, so it is left installed.
        /// </summary>
        private void OnPlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
        {
            var relatedBundleVersion = BundleData.RelatedBundles.SingleOrDefault(rb => rb.BundleId == e.BundleId)?.Version;
            if (relatedBundleVersion != null && MyConfigurationModel.UninstallableVersion(relatedBundleVersion))
            {
                e.State = RequestState.None;
                Log(LogLevel.Standard, "Do not uninstall related bundle: " + e.BundleId + ", " + relatedBundleVersion);
            }
        }

        /// <summary>
        /// For Install and Modify, optional packages follow their checkbox. For Repair, unchecked
        /// optional packages are removed and silent prerequisites asked to repair are requested
        /// Present instead. Msp packages are marked as executed up front.
        /// </summary>
        private void OnPlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            var package = BundleData.GetPackage(e.PackageId);
            if (package != null)
            {
                if (RequestedAction == LaunchAction.Install || RequestedAction == LaunchAction.Modify)
                {
                    if (package.Optional)
                        e.State = package.DefaultChecked ? RequestState.Present : RequestState.Absent;
                }
                else if (RequestedAction == LaunchAction.Repair)
                {
                    if (package.Optional && package.DefaultChecked == false)
                    {
                        e.State = RequestState.Absent;
                    }
                    if (package.SilentPrerequisite && e.State == RequestState.Repair)
                    {
                        e.State = RequestState.Present;
                    }
                }

                if (package.Type == PackageType.Msp)
                {
                    package.Handling.ExecutedSuccess = true;
                }
            }
        }

        /// <summary>
        /// Setting the error code to -1 for every package that will execute means a package with no
        /// successful completion still counts as failed in OnApplyComplete.
        /// </summary>
        private void OnPlannedPackage(object sender, PlannedPackageEventArgs e)
        {
            var package = BundleData.GetPackage(e.PackageId);
            if (package != null)
            {
                package.Handling.ExecutePlaned = e.Execute;
                if (e.Execute != ActionState.None)
                {
                    package.Handling.ErrorCode = -1;
                    LogFiles.Add(GetBurnVariable("WixBundleLog_" + e.PackageId));
                    LogFiles.Add(GetBurnVariable("WixBundleRollbackLog_" + e.PackageId));
                }
            }
        }

        /// <summary>
        /// The requested state feeds the disk-space estimate and the success checks in
        /// OnApplyComplete.
        /// </summary>
        private void OnPlanPackageComplete(object sender, PlanPackageCompleteEventArgs e)
        {
            var package = BundleData.GetPackage(e.PackageId);
            if (package != null)
            {
                package.RequestedInstallState = e.Requested;
            }
        }

        /// <summary>
        /// A negative plan status reports failure right away, turning a still-Success result into
        /// General; otherwise Apply starts unless the user has already cancelled.
        /// </summary>
        private void OnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            if (e.Status < 0)
            {
                if (FinalResult == ErrorCode.Success)
                    FinalResult = ErrorCode.General;
                InstallationFinished?.Invoke(this,
                    new InstallationFinishedEventArgs
                    {
                        State = InstallFinalState.Failed,
                        FeatureResults = new List<PackageResult>(),
                        InstallResult = FinalResult
                    });
            }
            else if (!Cancelled)
                Bootstrapper.Engine.Apply(ViewWindowHandle);
        }

        private void OnApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            State = InstallState.Applying;
        }

        /// <summary>
        /// ShouldExecute false means the package is being rolled back, which ExecutePackageStarted
        /// passes on as Rollback.
        /// </summary>
        private void OnExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            var package = BundleData.GetPackage(e.PackageId);
            if (package != null)
            {
                package.Handling.ShouldExecute = e.ShouldExecute;

                ExecutePackageStarted?.Invoke(this,
                    new ExecutePackageStartedEventArgs { PackageId = e.PackageId, Rollback = !e.ShouldExecute });
            }
        }

        /// <summary>
        /// Records the execute status only for forward execution after a successful acquire, so a
        /// cache failure's error code is not overwritten. In UI runs an
        /// already-running-installation status lets the user retry the package or cancel, and a
        /// cancel during Applying only sets the flag.
        /// </summary>
        private void OnExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            var package = BundleData.GetPackage(e.PackageId);
            if (package != null)
            {
                if (package.Handling.ShouldExecute)
                {
                    if (package.Handling.AcquireSuccess)
                    {
                        package.Handling.ExecutedSuccess = e.Status == 0;
                        package.Handling.ErrorCode = e.Status;                        
                    }
                }
            }
            if (!RunningSilent && !RunningPassive && e.Status == ErrorInstallAlreadyRunning)
            {
                var result = MessageBox.Show(PhoenixStringProviderExtension.GetString("String.AnotherInstallation"), GetBurnVariable("WixBundleName"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation);
                if (result == DialogResult.Retry)
                {
                    e.Action = BOOTSTRAPPER_EXECUTEPACKAGECOMPLETE_ACTION.Retry;
                    return;
                }
                Cancel();
            }
        }

        /// <summary>
        /// The final state takes the first that applies: cancellation, a failed non-optional
        /// package (Failed), a failed optional package (Partial), then a negative apply status
        /// (Failed). A required or initiated restart overrides FinalResult. Silent and passive runs
        /// exit here, and UI runs get a per-package result list matching the final state.
        /// </summary>
        private void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            MyConfigurationModel.ReleaseApplicationBlocking();
            Bootstrapper.ApplyComplete -= OnApplyComplete;
            Log(LogLevel.Verbose, "OnApplyComplete - Status: " + e.Status + ", Restart: " + e.Restart);
            if (FinalResult == ErrorCode.Success && e.Status < 0)
                FinalResult = ErrorCode.General;
            // Stays Success only when no check below finds a failure.
            var installState = InstallFinalState.Success;
            State = InstallState.Finalizing;

            if (Cancelled)
            {
                installState = InstallFinalState.Cancelled;
            }
            else if 
                (BundleData.BundlePackages
                .Where(p => !p.Optional && (p.RequestedInstallState == RequestState.Present || p.RequestedInstallState == RequestState.Repair))
                .All(p => p.Handling.ErrorCode == 0) == false)
            {
                installState = InstallFinalState.Failed;
            }
            else if (BundleData.BundlePackages
                .Where(p => p.Optional && (p.RequestedInstallState == RequestState.Present || p.RequestedInstallState == RequestState.Repair))
                .All(p => p.Handling.ErrorCode == 0) == false)
            {
                installState = InstallFinalState.Partial;
            }
            else if (e.Status < 0)
            {
                installState = InstallFinalState.Failed;
            }

            if (e.Restart == ApplyRestart.RestartRequired ||
                e.Restart == ApplyRestart.RestartInitiated)
                FinalResult = ErrorCode.RestartRequested;
            
            if (RunningSilent || RunningPassive)
            {
                Exit();
                return;
            }

            // Stays empty for actions other than Install, Modify and Repair, so Uninstall and
            // Layout report no package results.
            IEnumerable<BundlePackage> relevantPackages = new List<BundlePackage>();
            if (RequestedAction == LaunchAction.Install || RequestedAction == LaunchAction.Modify ||
                RequestedAction == LaunchAction.Repair)
            {
                if (installState == InstallFinalState.Success)
                {
                    // Return all checked package with no error, because there was no error
                    relevantPackages = BundleData.BundlePackages.Where(p =>
                        p.DefaultChecked && p.VisibleInUI);
                }
                else if (installState == InstallFinalState.Partial)
                {
                    // Return all checked package and packages with error, because there was partial error
                    relevantPackages = BundleData.BundlePackages.Where(b => 
                        b.DefaultChecked && b.VisibleInUI || b.Handling.ErrorCode != 0);
                }
                else if (installState == InstallFinalState.Failed)
                {
                    // Return only packages with error, because even the mandatory packages could not be installed
                    relevantPackages = BundleData.BundlePackages.Where(b => 
                        b.Handling.ErrorCode != 0);
                }
            }

            InstallationFinished?.Invoke(this,
                new InstallationFinishedEventArgs
                {
                    State = installState,
                    FeatureResults = relevantPackages.Select(b => new PackageResult
                    {
                        Id = b.Id, Result = b.Handling.ErrorCode == 0 ? PackageState.Present : PackageState.Absent
                    }),
                    InstallResult = FinalResult
                });
        }

        #endregion
        /// <summary>
        /// Outcome reported in InstallationFinished and chosen in OnApplyComplete, OnPlanComplete
        /// and OnDetectComplete.
        /// </summary>
        public enum InstallFinalState
        {
            Success,
            Partial,
            Cancelled,
            Failed
        }

        /// <summary>
        /// Phase of the run, used by Cancel to decide between exiting immediately and letting the
        /// engine cancel.
        /// </summary>
        public enum InstallState
        {
            Initializing,
            Applying,
            Finalizing
        }
    }
}

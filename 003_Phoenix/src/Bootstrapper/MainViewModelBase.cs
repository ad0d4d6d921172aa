/*
 * Drives the installer wizard window by turning events from the bootstrapper engine and the main
 * model into bindable properties, choosing which page is shown, and sending button commands back
 * to the model. The constructor subscribes to the cache events for the object's lifetime and picks
 * the first page. Installation-phase events are attached when installation starts and detached
 * when it finishes, and the result page is filled at that point. Setting CurrentViewState raises
 * change notifications for the derived Is...State flags, so views bind to those flags rather than
 * to the enum. Shown text comes from resource keys looked up through
 * PhoenixStringProviderExtension, and most label-key properties are virtual so derived view models
 * can replace them.
 */
namespace Phoenix.Bootstrapper
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics.Contracts;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Windows.Input;

    using Phoenix.Mvvm;

    using WixToolset.BootstrapperApplicationApi;

    /// <summary>
    /// Base view model for the main bootstrapper window. It keeps only display state. Planning,
    /// cancelling, exiting and disk-space figures are all delegated to the MainModel passed to the
    /// constructor.
    /// </summary>
    public class MainViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Shared with derived view models. Every lookup, plan and exit call goes through this
        /// instance, so it must be set before any member is used, which the constructor does first.
        /// </summary>
        protected MainModel model;

        public MainViewModelBase(MainModel mainModel)
        {
            this.model = mainModel;

            // Cache handlers stay attached for the whole lifetime of this object. Execute-phase
            // handlers are attached only while an installation runs (see
            // Model_InstallationStarted).
            this.model.Bootstrapper.CacheAcquireProgress += this.OnCacheAcquireProgress;
            this.model.Bootstrapper.CacheContainerOrPayloadVerifyProgress += this.OnCacheContainerOrPayloadVerifyProgress;
            this.model.Bootstrapper.CachePayloadExtractProgress += this.OnCachePayloadExtractProgress;
            this.model.Bootstrapper.CacheVerifyProgress += this.OnCacheVerifyProgress;
            this.model.Bootstrapper.CacheComplete += this.OnCacheComplete;

            this.model.InstallationFinished += this.Model_InstallationFinished;
            this.model.InstallationStarted += this.Model_InstallationStarted;

            this.model.DetectionPhaseFinshed += this.Model_DetectionPhaseFinshed;

            // One Market wrapper is built per configured market. The count decides
            // IsMarketSelectionVisible, and SelectedMarket searches this list.
            this.Markets = new ObservableCollection<Market>(
                from market in this.model.MyConfigurationModel.AvailableMarkets select new Market(market));

            // The order of these checks decides the first page. A negative final result (a failure
            // already known at startup) wins over everything and goes straight to the result page.
            // Passive and layout runs skip the wizard. Uninstall uses its configured page. A
            // launch from the installed-programs list offers modify/remove/repair. Only otherwise
            // does the configured initial page apply.
            if (this.model.FinalResult < 0)
            {
                // The result page is filled at once from the known failure. Both resource keys end
                // in the name returned for the Failed state, for example
                // "String.InstallFinalState.Failed".
                this.CurrentViewState = ViewStates.Result;
                this.FinishedResult = new InstallationResult
                                          {
                                              Message = PhoenixStringProviderExtension.GetString("String.InstallFinalState." + this.LookupStateName(MainModel.InstallFinalState.Failed)),
                                              Description = PhoenixStringProviderExtension.GetString("String.InstallFinalState." + this.LookupStateName(MainModel.InstallFinalState.Failed) + ".Description"),
                                              ErrorMessage = this.LookupErrorMessage(this.model.FinalResult)
                                          };
            }
            else if (this.model.RunningPassive || this.model.RequestedAction == LaunchAction.Layout)
            {
                // Passive and layout runs show only the progress page. There is no wizard input,
                // so the license and feature pages are skipped.
                this.CurrentViewState = ViewStates.Installing;
            }
            else if (this.model.RequestedAction == LaunchAction.Uninstall)
            {
                this.CurrentViewState = this.model.MyConfigurationModel.UninstallState;
            }
            else if (this.model.Bootstrapper.Command.Resume == ResumeType.Arp)
            {
                // Resume type Arp means the bundle was launched from the installed-programs entry,
                // so the user picks modify, remove or repair first.
                this.CurrentViewState = ViewStates.ModifyRemoveRepair;
            }
            else
            {
                // May be ViewStates.Unknown. In that case Model_DetectionPhaseFinshed applies the
                // initial state again once detection ends.
                this.CurrentViewState = this.model.MyConfigurationModel.InitialState;
            }
        }

        /// <summary>
        /// Serializes the cache progress handlers, so that the percentage, the message and the
        /// cancel flag are read and written together.
        /// </summary>
        private readonly object lockObj = new object();

        /// <summary>
        /// View models states.
        /// </summary>
        private ViewStates currentViewState;

        /// <summary>
        /// Whether the license text is scrolled to its end right now. HasBeenAtTheBottom holds the
        /// sticky version of the same fact.
        /// </summary>
        private bool isAtLicenseBottom;

        private bool hasBeenAtTheBottom;

        /// <summary>
        /// Becomes true once detection ends. Until then the license cannot be accepted, because
        /// feature and disk data are not known yet.
        /// </summary>
        private bool detectPhaseFinshed;

        private bool isLicenseAccepted;

        private bool isLongStepRunning;

        /// <summary>
        /// Header and percentage for the download/cache phase, which is tracked separately from the
        /// execute phase below.
        /// </summary>
        private string acquireProgressHeader;

        private int acquireProgressOverallPercentage;

        private string processProgressHeader;

        private string processProgressMessage;

        private int installProgressPercentage;

        private int processProgressOverallPercentage;

        private int processProgressPackagePercentage;

        private string progressChangedMessage;

        private string acquireProgressMessage;

        private InstallationResult finishedResult;

        private ObservableCollection<InstallationResult> featureResults;

        private IEnumerable<Market> markets;

        private bool isRetryAvailable;

        private bool isRestartAvailable;

        /// <summary>
        /// Setting the state does not raise a notification for CurrentViewState itself. It raises
        /// only the flags views bind to, so a new page flag must be added to this setter or its
        /// bindings will not refresh.
        /// </summary>
        public virtual ViewStates CurrentViewState
        {
            get
            {
                return this.currentViewState;
            }

            set
            {
                this.currentViewState = value;
                this.RaisePropertyChanged(() => this.IsFeatureSelectionState);
                this.RaisePropertyChanged(() => this.IsOptionsState);
                this.RaisePropertyChanged(() => this.IsInstallingState);
                this.RaisePropertyChanged(() => this.IsModifyRemoveRepairState);
                this.RaisePropertyChanged(() => this.IsResultState);
                this.RaisePropertyChanged(() => this.IsLicenseState);
                // Listed here because its value feeds StartInstallCommand's can-execute check,
                // which has to be re-evaluated when the page changes.
                this.RaisePropertyChanged(() => this.MissingDiskSpaceMessage);
                this.RaisePropertyChanged(() => this.IsRequestedActionUninstall);
            }
        }

        public string MainTitle
        {
            get
            {
                // Null while the bundle data is not loaded yet, for example before detection.
                return this.model.BundleData?.DisplayName;
            }
        }

        /// <summary>
        /// Each read builds a new collection with new FeatureSelection objects. When BundleData is
        /// null, the ?. chain yields null and CreateFeatureSelections returns null in turn.
        /// </summary>
        public ObservableCollection<FeatureSelection> RequiredFeatureSelections
        {
            get
            {
                return this.CreateFeatureSelections(this.model.BundleData?.BundlePackages.Where(p => !p.Optional && p.VisibleInUI));
            }
        }

        /// <summary>
        /// Same as RequiredFeatureSelections, but only for optional visible packages. Only these
        /// get CanSelect true, because CanSelect copies Optional.
        /// </summary>
        public ObservableCollection<FeatureSelection> OptionalFeatureSelections
        {
            get
            {
                return this.CreateFeatureSelections(this.model.BundleData?.BundlePackages.Where(p => p.Optional && p.VisibleInUI));
            }
        }

        public string RequiredDiskSpaceMessage
        {
            get
            {
                // When the install drive is also the system drive the total is counted twice. For
                // example, 300 MB of disk use becomes 600 MB in the message.
                var spaceRequired = this.model.GetTotalDiskUseForInstallation();
                var spaceRequired2 = spaceRequired;
                if (this.model.InstallDriveIsSystem)
                {
                    spaceRequired += spaceRequired2;
                }

                return string.Format(
                    CultureInfo.InvariantCulture,
                    PhoenixStringProviderExtension.GetString("String.RequiredDiskSpaceMessage.Format(Size)"),
                    this.GetPrettySize(spaceRequired));
            }
        }

        /// <summary>
        /// Returns null when neither drive is short of space. StartInstallCommand can execute only
        /// while this message is null or empty, so this getter also gates installation.
        /// </summary>
        public string MissingDiskSpaceMessage
        {
            get
            {
                this.model.MissingDiskSpace(out var missingInSystemDrive, out var missingOnInstallDrive);

                // When both drives are short, the drive names and the sizes are each joined with
                // ", " and shown in one message, with the names and sizes in matching order.
                if (missingInSystemDrive > 0 && missingOnInstallDrive > 0)
                {
                    return this.DiskSpaceMessage(
                        MainModel.SystemRootName + ", " + this.model.InstallRootName,
                        this.GetPrettySize(missingInSystemDrive) + ", " + this.GetPrettySize(missingOnInstallDrive));
                }

                if (missingInSystemDrive > 0)
                {
                    return this.DiskSpaceMessage(MainModel.SystemRootName, this.GetPrettySize(missingInSystemDrive));
                }

                if (missingOnInstallDrive > 0)
                {
                    return this.DiskSpaceMessage(this.model.InstallRootName, this.GetPrettySize(missingOnInstallDrive));
                }

                return null;
            }
        }

        /// <summary>
        /// The resource string must contain the placeholders {0} for the drive and {1} for the
        /// size, in that order.
        /// </summary>
        private string DiskSpaceMessage(string drive, string space)
        {
            return string.Format(PhoenixStringProviderExtension.GetString("String.DiskSpaceMessage.Format(Drive.Space)"), drive, space);
        }

        /// <summary>
        /// Divides by the largest binary unit the count reaches and shows up to two decimals. For
        /// example, 1536 bytes gives 1.5 KB and 3221225472 gives 3 GB. Zero or negative counts stay
        /// "0 Bytes".
        /// </summary>
        private string GetPrettySize(double byteCount)
        {
            const long Kilo = 1024;
            const long Mega = Kilo * Kilo;
            const long Giga = Mega * Kilo;
            const long Tera = Giga * Kilo;

            string size = "0 Bytes";
            if (byteCount >= Tera)
            {
                // The "##.##" format drops trailing zeros and the leading zero, but every branch
                // divides a value that is already at least one unit, so the result is never below
                // 1.
                size = string.Format("{0:##.##}", byteCount / Tera) + " TB";
            }
            else if (byteCount >= Giga)
            {
                size = string.Format("{0:##.##}", byteCount / Giga) + " GB";
            }
            else if (byteCount >= Mega)
            {
                size = string.Format("{0:##.##}", byteCount / Mega) + " MB";
            }
            else if (byteCount >= Kilo)
            {
                size = string.Format("{0:##.##}", byteCount / Kilo) + " KB";
            }
            else if (byteCount > 0 && byteCount < Kilo)
            {
                // Below 1 KB the raw count is shown without a format string.
                size = byteCount + " B";
            }

            return size;
        }

        /// <summary>
        /// Looks up the name of the error for showing it to the user.
        /// </summary>
        /// <param name="installResult">
        /// The installation result error code..
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        protected virtual string LookupErrorMessage(ErrorCode installResult)
        {
            string rawError;
            if (installResult == ErrorCode.UpgradeDisallowed)
            {
                // Shows the new customer name and the installed one. " 'Single Msi'" is appended
                // when the model reports a single-MSI installation.
                rawError = string.Format(
                    PhoenixStringProviderExtension.GetString("String.UpgradeDisallowed.Format(NewCustomer.CurrentCustomer)"),
                    this.model.MyConfigurationModel.CustomerName,
                    this.model.MyConfigurationModel.ManufacturerInfo.Customer + (this.model.SingleMsiInstalled ? " 'Single Msi'" : string.Empty));
            }
            else if (installResult == ErrorCode.Success && this.model.RequestedAction == LaunchAction.Help)
            {
                // A successful Help run reuses the error field to list the supported command-line
                // switches. This text is fixed and not localized.
                rawError = "/silent, /s, /quiet, /q" +
                           "\n/passive" +
                           "\n/uninstall" +
                           "\n/repair" +
                           "\n/layout <full path>" +
                           "\n/language=<code>" +
                           "\n/market=<code>" +
                           "\n/installfolder=<full path>" +
                           "\n/softwareupdater=[on/off]" +
                           "\n/soundstudio=[on/off]" +
                           "\n/?, /help";
            }
            else
            {
                // The key is built from the enum member name, for example
                // ErrorCode.OtherInstanceRunning gives "String.OtherInstanceRunning".
                rawError = PhoenixStringProviderExtension.GetString("String." + installResult);
            }

            return rawError;
        }

        /// <summary>
        /// Looks up the name of a feature for showing it to the user.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        protected virtual string LookupFeatureName(string id)
        {
            // Key example: a package with id "X" maps to "String.FeaturesSelection.X", so every
            // visible package id needs a matching resource.
            return PhoenixStringProviderExtension.GetString("String.FeaturesSelection." + id);
        }

        /// <summary>
        /// Looks up the name of a state for showing it to the user.
        /// </summary>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        protected virtual string LookupStateName(MainModel.InstallFinalState state)
        {
            // A success for Modify, Repair, Uninstall, Help or Layout is named after the action,
            // so the result page reads "String.InstallFinalState.Repair" and so on. An Install
            // success and every failure use the state name.
            if (state == MainModel.InstallFinalState.Success
                && (this.model.RequestedAction == LaunchAction.Modify
                    || this.model.RequestedAction == LaunchAction.Repair
                    || this.model.RequestedAction == LaunchAction.Uninstall
                    || this.model.RequestedAction == LaunchAction.Help
                    || this.model.RequestedAction == LaunchAction.Layout))
            {
                return this.model.RequestedAction.ToString();
            }
            else
            {
                return state.ToString();
            }
        }

        /// <summary>
        /// Creates displayable feature collection from packages.
        /// </summary>
        /// <param name="packages">
        /// The packages.
        /// </param>
        /// <returns>
        /// The <see cref="ObservableCollection{T}"/>.
        /// </returns>
        public virtual ObservableCollection<FeatureSelection> CreateFeatureSelections(IEnumerable<BundlePackage> packages)
        {
            // A null input returns null instead of an empty collection. Bindings then show nothing
            // until detection raises the property again.
            if (packages != null)
            {
                // ToList runs the projection once, so each package gets exactly one
                // FeatureSelection and one handler.
                return new ObservableCollection<FeatureSelection>(
                    packages.OrderBy(p => p.SortOrder).Select(
                        feature =>
                            {
                                var featureName = this.LookupFeatureName(feature.Id);
                                var selection = new FeatureSelection { Name = featureName, IsSelected = feature.DefaultChecked, CanSelect = feature.Optional };

                                // The handler captures this specific package. Toggling the
                                // checkbox writes the choice back to the bundle data and refreshes
                                // the disk-space figure, which depends on the selected packages.
                                selection.PropertyChanged += (s, e) =>
                                    {
                                        if (e.PropertyName == "IsSelected")
                                        {
                                            this.model.BundleData.SetDefaultChecked(feature, ((FeatureSelection)s).IsSelected);
                                            this.RaisePropertyChanged(() => this.RequiredDiskSpaceMessage);
                                        }
                                    };

                                return selection;
                            }).ToList());
            }

            return null;
        }

        #region BA-Model event handlers

        /// <summary>
        /// Detection fills the bundle data, so the feature lists and the disk message are raised
        /// again here because they were built while the data was still missing.
        /// </summary>
        protected void Model_DetectionPhaseFinshed(object sender, EventArgs e)
        {
            this.RaisePropertyChanged(() => this.RequiredFeatureSelections);
            this.RaisePropertyChanged(() => this.OptionalFeatureSelections);
            this.RaisePropertyChanged(() => this.RequiredDiskSpaceMessage);

            // Setting this also refreshes EnableAcceptLicense, which requires detection to be
            // finished.
            this.DetectPhaseFinshed = true;
            // Applies the configured first page only when the constructor could not pick one, for
            // example when InitialState was still Unknown at that time.
            if (this.CurrentViewState == ViewStates.Unknown)
            {
                this.CurrentViewState = this.model.MyConfigurationModel.InitialState;
            }
        }

        /// <summary>
        /// Brackets long-running MSI steps so the view can show a busy hint. The matching end event
        /// clears the flag again.
        /// </summary>
        protected void Model_LongStepStarting(object sender, ExecuteMsiMessageEventArgs e)
        {
            this.model.Log(LogLevel.Standard, "=== Long start " + e.MessageType.ToString() + ": " + e.Message);
            this.IsLongStepRunning = true;
        }

        protected void Model_LongStepEnding(object sender, ExecuteMsiMessageEventArgs e)
        {
            this.model.Log(LogLevel.Standard, "=== Long stop  " + e.MessageType.ToString() + ": " + e.Message);
            this.IsLongStepRunning = false;
        }

        /// <summary>
        /// Attached only between InstallationStarted and InstallationFinished.
        /// </summary>
        protected void Model_ExecuteProgressChanged(object sender, ExecuteProgressEventArgs e)
        {
            // During cancellation, progress can only go down. A package value of 0 takes the event
            // value as is, for example 0 and event 60 gives 60, then event 70 gives 60 and event
            // 40 gives 40.
            if (this.model.Cancelled)
            {
                this.ProcessProgressPackagePercentage = this.ProcessProgressPackagePercentage == 0
                                                            ? e.ProgressPercentage
                                                            : Math.Min(e.ProgressPercentage, this.ProcessProgressPackagePercentage);
                this.ProcessProgressOverallPercentage = Math.Min(e.OverallPercentage, this.ProcessProgressOverallPercentage);
            }
            else
            {
                // Otherwise progress can only go up, except that a package at 100 accepts any
                // value so the next package can start low. For example, 100 and event 5 gives 5,
                // and 40 and event 30 stays 40.
                this.ProcessProgressPackagePercentage = this.ProcessProgressPackagePercentage == 100
                                                            ? e.ProgressPercentage
                                                            : Math.Max(e.ProgressPercentage, this.ProcessProgressPackagePercentage);
                this.ProcessProgressOverallPercentage = Math.Max(e.OverallPercentage, this.ProcessProgressOverallPercentage);
            }

            // Matches GUIDs with or without braces, parentheses or hyphens. Any match in the
            // package id is replaced by the localized cleaning-up text before it is shown.
            const string GuidPattern = "[({]?[a-fA-F0-9]{8}[-]?([a-fA-F0-9]{4}[-]?){3}[a-fA-F0-9]{12}[})]?";
            var msg = Regex.Replace(e.PackageId, GuidPattern, PhoenixStringProviderExtension.GetString("String.CleaningUp"));
            this.ProcessProgressMessage = "(" + msg + ")";
        }

        #endregion

        #region BA-cache events

        /// <summary>
        /// Each cache handler copies the model's cancel flag into the event, so a user cancel stops
        /// caching at the next progress callback.
        /// </summary>
        private void OnCacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            lock (this.lockObj)
            {
                this.AcquireProgressOverallPercentage = e.OverallPercentage;
                // The id is wrapped in parentheses to match the format of ProcessProgressMessage.
                this.AcquireProgressMessage = "(" + e.PackageOrContainerId + ")";
                e.Cancel = this.model.Cancelled;
            }
        }

        private void OnCacheContainerOrPayloadVerifyProgress(object sender, CacheContainerOrPayloadVerifyProgressEventArgs e)
        {
            lock (this.lockObj)
            {
                this.AcquireProgressOverallPercentage = e.OverallPercentage;
                e.Cancel = this.model.Cancelled;
            }
        }

        private void OnCachePayloadExtractProgress(object sender, CachePayloadExtractProgressEventArgs e)
        {
            lock (this.lockObj)
            {
                this.AcquireProgressOverallPercentage = e.OverallPercentage;
                e.Cancel = this.model.Cancelled;
            }
        }

        private void OnCacheVerifyProgress(object sender, CacheVerifyProgressEventArgs e)
        {
            lock (this.lockObj)
            {
                this.AcquireProgressOverallPercentage = e.OverallPercentage;
                e.Cancel = this.model.Cancelled;
            }
        }

        private void OnCacheComplete(object sender, CacheCompleteEventArgs e)
        {
            lock (this.lockObj)
            {
                // Status 0 is success. On failure the percentage and the message are left as they
                // were.
                if (e.Status == 0)
                {
                    this.AcquireProgressOverallPercentage = 100;
                    this.AcquireProgressMessage = string.Empty;

                    // Only packages planned for installation count. Any() is checked first so that
                    // an empty set does not pass the All() test on its own.
                    var todo = this.model.BundleData.BundlePackages.Where(p => p.Handling.ExecutePlaned == ActionState.Install);
                    if (todo.Any() && todo.All(p => p.Handling.AcquireOperation == CacheResolveOperation.Download || p.Handling.AcquireOperation == CacheResolveOperation.Container))
                    {
                        // Sets the engine variable MediaType to "Flex" only when every package to
                        // install was acquired by download or from a container.
                        this.model.Bootstrapper.Engine.SetVariableString("MediaType", "Flex", true);
                    }
                }
            }
        }

        #endregion

        #region Service operations

        protected void Model_InstallationStarted(object sender, EventArgs e)
        {
            // Switches to the progress page first, so the headers below are set while that page is
            // visible.
            this.CurrentViewState = ViewStates.Installing;

            this.AcquireProgressHeader = PhoenixStringProviderExtension.GetString("String.Downloading");
            // The header depends on the requested action at the moment installation starts.
            this.ProcessProgressHeader = PhoenixStringProviderExtension.GetString(this.IsRequestedActionUninstall ? "String.Uninstalling" : "String.Installing");
            // These four subscriptions are removed again in Model_InstallationFinished. The two
            // methods must stay paired, or handlers would pile up across runs.
            this.model.ExecuteProgressChanged += this.Model_ExecuteProgressChanged;
            this.model.LongStepStarting += this.Model_LongStepStarting;
            this.model.LongStepEnding += this.Model_LongStepEnding;
            this.model.ExecutePackageStarted += this.Model_ExecutePackageStarted;
        }

        protected virtual void Model_ExecutePackageStarted(object sender, MainModel.ExecutePackageStartedEventArgs e)
        {
            // Only rollback changes the header. Ordinary package starts keep the header set at
            // installation start.
            if (e.Rollback)
            {
                this.ProcessProgressHeader = PhoenixStringProviderExtension.GetString("String.Rollback");
            }
        }

        /// <summary>
        /// Detaches the execute-phase handlers before building results, so late progress events can
        /// no longer change the progress page once the result page is shown.
        /// </summary>
        protected void Model_InstallationFinished(object sender, MainModel.InstallationFinishedEventArgs e)
        {
            this.model.ExecuteProgressChanged -= this.Model_ExecuteProgressChanged;
            this.model.LongStepStarting -= this.Model_LongStepStarting;
            this.model.LongStepEnding -= this.Model_LongStepEnding;
            this.model.ExecutePackageStarted -= this.Model_ExecutePackageStarted;

            this.FinishInstallation(e.State, e.FeatureResults, e.InstallResult);
        }

        /// <summary>
        /// Processes the install result.
        /// </summary>
        protected virtual void FinishInstallation(MainModel.InstallFinalState state, IEnumerable<MainModel.PackageResult> featureResults, ErrorCode installResult)
        {
            // FeatureResults is reset to an empty collection first, so actions other than Install
            // and Modify show an empty list instead of earlier results.
            this.CurrentViewState = ViewStates.Result;
            this.FeatureResults = new ObservableCollection<InstallationResult>();
            // Retry is offered only when another instance was running, and restart only when a
            // restart was requested. Every other result clears both flags.
            this.IsRetryAvailable = installResult == ErrorCode.OtherInstanceRunning;
            this.IsRestartAvailable = installResult == ErrorCode.RestartRequested;

            // Only here is featureResults enumerated. Each package result becomes one row named
            // through LookupFeatureName, and every row carries the overall state.
            if (this.model.RequestedAction == LaunchAction.Install || this.model.RequestedAction == LaunchAction.Modify)
                this.FeatureResults = new ObservableCollection<InstallationResult>(
                    featureResults.Select(
                        p => new InstallationResult { ResultKey = InstallationResult.FromPackageState(p.Result), Result = state, Message = this.LookupFeatureName(p.Id) }));

            // ResultKey holds the raw state name, while the messages use LookupStateName, so a
            // successful repair has ResultKey "Success" but the texts use the "Repair" keys.
            this.FinishedResult = new InstallationResult
                                      {
                                          ResultKey = state.ToString(),
                                          Message = PhoenixStringProviderExtension.GetString("String.InstallFinalState." + this.LookupStateName(state)),
                                          Description = PhoenixStringProviderExtension.GetString("String.InstallFinalState." + this.LookupStateName(state) + ".Description"),
                                          ErrorMessage = this.LookupErrorMessage(installResult)
                                      };
        }

        #endregion

        #region Observablized properties

        public bool IsAtLicenseBottom
        {
            get
            {
                return this.isAtLicenseBottom;
            }

            set
            {
                // Raises only on a real change, because scroll events can set the same value many
                // times.
                if (this.isAtLicenseBottom != value)
                {
                    this.isAtLicenseBottom = value;
                    this.RaisePropertyChanged(() => this.EnableAcceptLicense);
                }
            }
        }

        public bool HasBeenAtTheBottom
        {
            get
            {
                return this.hasBeenAtTheBottom;
            }

            set
            {
                // Sticky flag: once the user has scrolled to the end, accepting stays possible
                // after scrolling back up.
                this.hasBeenAtTheBottom = value;
                this.RaisePropertyChanged(() => this.EnableAcceptLicense);
            }
        }

        public bool DetectPhaseFinshed
        {
            get
            {
                return this.detectPhaseFinshed;
            }

            set
            {
                this.detectPhaseFinshed = value;
                this.RaisePropertyChanged(() => this.EnableAcceptLicense);
            }
        }

        public bool EnableAcceptLicense
        {
            get
            {
                // Accepting is possible only when the end of the text has been reached at some
                // point and detection has finished. For example, scrolling to the bottom before
                // detection still leaves the box disabled.
                return (this.IsAtLicenseBottom || this.HasBeenAtTheBottom) && this.DetectPhaseFinshed;
            }
        }

        public bool IsLicenseAccepted
        {
            get
            {
                return this.isLicenseAccepted;
            }

            set
            {
                this.isLicenseAccepted = value;
                this.RaisePropertyChanged(() => this.IsLicenseAccepted);
            }
        }

        public bool ShowInstallationLogFile
        {
            // Pass-through to the model without a change notification. The view reads and writes
            // the model value directly.
            get { return this.model.ShowInstallationLogFile; }
            set { this.model.ShowInstallationLogFile = value; }
        }

        public bool IsLongStepRunning
        {
            get
            {
                return this.isLongStepRunning;
            }

            set
            {
                this.isLongStepRunning = value;
                this.RaisePropertyChanged(() => this.IsLongStepRunning);
            }
        }

        public string AcquireProgressHeader
        {
            get
            {
                return this.acquireProgressHeader;
            }

            set
            {
                this.acquireProgressHeader = value;
                this.RaisePropertyChanged(() => this.AcquireProgressHeader);
            }
        }

        /// <summary>
        /// Written by the cache handlers while they hold lockObj.
        /// </summary>
        public int AcquireProgressOverallPercentage
        {
            get
            {
                return this.acquireProgressOverallPercentage;
            }

            set
            {
                if (value != this.acquireProgressOverallPercentage)
                {
                    // Keeps the progress meter from jumping backwards.
                    this.acquireProgressOverallPercentage = Math.Max(this.acquireProgressOverallPercentage, value);
                    this.RaisePropertyChanged(() => this.AcquireProgressOverallPercentage);
                }
            }
        }

        public string ProcessProgressHeader
        {
            get
            {
                return this.processProgressHeader;
            }

            set
            {
                this.processProgressHeader = value;
                this.RaisePropertyChanged(() => this.ProcessProgressHeader);
            }
        }

        public string ProcessProgressMessage
        {
            get
            {
                return this.processProgressMessage;
            }

            set
            {
                // Compares before storing, so repeated identical package messages do not cause
                // extra notifications.
                if (!value.Equals(this.processProgressMessage))
                {
                    this.processProgressMessage = value;
                    this.RaisePropertyChanged(() => this.ProcessProgressMessage);
                }
            }
        }

        public int InstallProgressPercentage
        {
            get
            {
                return this.installProgressPercentage;
            }

            set
            {
                if (value != this.installProgressPercentage)
                {
                    this.installProgressPercentage = value;
                    this.RaisePropertyChanged(() => this.InstallProgressPercentage);
                }
            }
        }

        public int ProcessProgressOverallPercentage
        {
            get
            {
                return this.processProgressOverallPercentage;
            }

            set
            {
                if (value != this.processProgressOverallPercentage)
                {
                    this.processProgressOverallPercentage = value;
                    this.RaisePropertyChanged(() => this.ProcessProgressOverallPercentage);
                }
            }
        }

        /// <summary>
        /// Written by Model_ExecuteProgressChanged, which already applies the up-only or down-only
        /// rule before calling this setter.
        /// </summary>
        public int ProcessProgressPackagePercentage
        {
            get
            {
                return this.processProgressPackagePercentage;
            }

            set
            {
                if (value != this.processProgressPackagePercentage)
                {
                    // In some cases the progress messages "wander" a bit between different packages, especially bigger msis.
                    // To avoid some funny cosmetical effect let's update the progress package percentage only if was changed.
                    this.processProgressPackagePercentage = value;
                    this.RaisePropertyChanged(() => this.ProcessProgressPackagePercentage);
                }
            }
        }

        public string ProgressChangedMessage
        {
            get
            {
                return this.progressChangedMessage;
            }

            set
            {
                if (value != this.progressChangedMessage)
                {
                    this.progressChangedMessage = value;
                    this.RaisePropertyChanged(() => this.ProgressChangedMessage);
                }
            }
        }

        public string AcquireProgressMessage
        {
            get
            {
                return this.acquireProgressMessage;
            }

            set
            {
                if (value != this.acquireProgressMessage)
                {
                    this.acquireProgressMessage = value;
                    this.RaisePropertyChanged(() => this.AcquireProgressMessage);
                }
            }
        }

        public InstallationResult FinishedResult
        {
            get
            {
                return this.finishedResult;
            }

            set
            {
                this.finishedResult = value;
                this.RaisePropertyChanged(() => this.FinishedResult);
            }
        }

        public ObservableCollection<InstallationResult> FeatureResults
        {
            get
            {
                return this.featureResults;
            }

            set
            {
                this.featureResults = value;
                this.RaisePropertyChanged(() => this.FeatureResults);
            }
        }

        public string InstallLocation
        {
            get
            {
                return this.model.InstallLocation;
            }

            set
            {
                // The model holds the location. MissingDiskSpaceMessage is raised because a new
                // folder can be on a different drive.
                this.model.InstallLocation = value;
                this.RaisePropertyChanged(() => this.InstallLocation);
                this.RaisePropertyChanged(() => this.MissingDiskSpaceMessage);
            }
        }

        public IEnumerable<Market> Markets
        {
            get
            {
                return this.markets;
            }

            set
            {
                this.markets = value;
                this.RaisePropertyChanged(() => this.Markets);
                this.RaisePropertyChanged(() => this.IsMarketSelectionVisible);
            }
        }

        public bool IsMarketSelectionVisible
        {
            get
            {
                // The market chooser is shown only when there is more than one market to choose
                // from.
                return this.Markets.Count() > 1;
            }
        }

        public Market SelectedMarket
        {
            get
            {
                // Requires exactly one market whose LocaleName equals the model's market, ignoring
                // case. Single throws when there are none or more than one.
                return this.markets.Single(m => m.LocaleName.Equals(this.model.Market, StringComparison.InvariantCultureIgnoreCase));
            }

            set
            {
                // Stores only the locale name on the model. The getter finds the matching wrapper
                // in markets again on the next read.
                this.model.Market = value.LocaleName;
                this.RaisePropertyChanged(() => this.SelectedMarket);
            }
        }

        public bool IsRetryAvailable
        {
            get
            {
                return this.isRetryAvailable;
            }

            set
            {
                this.isRetryAvailable = value;
                this.RaisePropertyChanged(() => this.IsRetryAvailable);
            }
        }

        public bool IsRestartAvailable
        {
            get
            {
                return this.isRestartAvailable;
            }

            set
            {
                this.isRestartAvailable = value;
                this.RaisePropertyChanged(() => this.IsRestartAvailable);
            }
        }

        #region Service properties & states

        public bool IsFeatureSelectionState
        {
            get
            {
                return this.CurrentViewState == ViewStates.FeatureSelection;
            }
        }

        public bool IsOptionsState
        {
            get
            {
                return this.CurrentViewState == ViewStates.Options;
            }
        }

        public bool IsInstallingState
        {
            get
            {
                return this.CurrentViewState == ViewStates.Installing;
            }
        }

        public bool IsResultState
        {
            get
            {
                return this.CurrentViewState == ViewStates.Result;
            }
        }

        public bool IsLicenseState
        {
            get
            {
                return this.CurrentViewState == ViewStates.LicenseAcceptance;
            }
        }

        public bool IsModifyRemoveRepairState
        {
            get
            {
                return this.CurrentViewState == ViewStates.ModifyRemoveRepair;
            }
        }

        /// <summary>
        /// Derived directly from the model each time, so no notification is raised when
        /// RequestedAction changes.
        /// </summary>
        public bool IsRequestedActionLayout
        {
            get
            {
                return this.model.RequestedAction == LaunchAction.Layout;
            }
        }

        public bool IsRequestedActionUninstall
        {
            get
            {
                return this.model.RequestedAction == LaunchAction.Uninstall;
            }
        }

        /// <summary>
        /// A help run has no installation to log, so the log link is hidden for it.
        /// </summary>
        public bool IsLogAvailable
        {
            get
            {
                return this.model.RequestedAction != LaunchAction.Help;
            }
        }

        #endregion

        #endregion

        #region Commands actions

        /// <summary>
        /// Writes to the engine log directly, while other members of this class log through
        /// model.Log.
        /// </summary>
        private void Log(LogLevel level, string message)
        {
            this.model.Bootstrapper.Engine.Log(level, message);
        }

        private void Restart()
        {
            this.Log(LogLevel.Verbose, "Reboot was accepted by user on Close.");
            // The flag is set before Exit, so the model sees the accepted restart while it shuts
            // down.
            this.model.RestartAccepted = true;
            this.model.Exit();
        }

        protected void Close()
        {
            this.model.Exit();
        }

        public void Cancel()
        {
            this.model.Cancel();
        }

        /// <summary>
        /// Plans whatever action was requested, which Modify may have changed to
        /// LaunchAction.Modify beforehand.
        /// </summary>
        protected void StartInstall()
        {
            this.model.PlanAction(this.model.RequestedAction);
        }

        protected void Uninstall()
        {
            this.model.PlanAction(LaunchAction.Uninstall);
        }

        /// <summary>
        /// Does not plan anything yet. It switches the requested action and sends the user through
        /// the license, feature and options pages, and StartInstall later plans Modify.
        /// </summary>
        protected void Modify()
        {
            this.model.RequestedAction = LaunchAction.Modify;
            this.CurrentViewState = ViewStates.LicenseAcceptance;
            // Optional selections are raised again because the list has to be rebuilt for the
            // modify run.
            this.RaisePropertyChanged(() => this.OptionalFeatureSelections);
        }

        protected void Repair()
        {
            this.model.PlanAction(LaunchAction.Repair);
        }

        protected void Browse()
        {
            var dialog = new FolderBrowserDialog
                             {
                                  Description = PhoenixStringProviderExtension.GetString("String.FolderSelectionDialog.Line1") + Environment.NewLine + Environment.NewLine + 
                                  PhoenixStringProviderExtension.GetString("String.FolderSelectionDialog.Line2")
                             };

            // On OK the path goes through InstallLocation so that the disk-space message
            // refreshes. Cancelling the dialog leaves the location unchanged.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.InstallLocation = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Wizard order is LicenseAcceptance, then FeatureSelection, then Options. Back moves one
        /// page toward the license, and other states ignore it.
        /// </summary>
        public void Back()
        {
            switch (this.CurrentViewState)
            {
                case ViewStates.FeatureSelection:
                    this.CurrentViewState = ViewStates.LicenseAcceptance;
                    break;
                case ViewStates.Options:
                    this.CurrentViewState = ViewStates.FeatureSelection;
                    break;
            }
        }

        /// <summary>
        /// Moves one page forward in the same order. Options has no next page here; installation
        /// starts through StartInstallCommand.
        /// </summary>
        public virtual void Next()
        {
            switch (this.CurrentViewState)
            {
                case ViewStates.FeatureSelection:
                    this.CurrentViewState = ViewStates.Options;
                    break;
                case ViewStates.LicenseAcceptance:
                    this.CurrentViewState = ViewStates.FeatureSelection;
                    break;
            }
        }
        
        #endregion

        #region Commands

        /// <summary>
        /// A new command object is created on each read. Its can-execute check allows installing
        /// only while no drive is short of space.
        /// </summary>
        public RelayCommand StartInstallCommand
        {
            get { return new RelayCommand(() => this.StartInstall(), () => string.IsNullOrEmpty(this.MissingDiskSpaceMessage)); }
        }

        public RelayCommand UninstallCommand
        {
            get { return new RelayCommand(() => this.Uninstall()); }
        }

        public RelayCommand CancelCommand
        {
            // Disabled once the model is cancelled, so cancelling cannot be requested twice.
            get { return new RelayCommand(() => this.Cancel(), () => !this.model.Cancelled); }
        }

        public RelayCommand ModifyCommand
        {
            get { return new RelayCommand(() => this.Modify()); }
        }

        public RelayCommand RepairCommand
        {
            get { return new RelayCommand(() => this.Repair()); }
        }

        public RelayCommand BrowseCommand
        {
            get { return new RelayCommand(() => this.Browse()); }
        }

        public ICommand CloseCommand
        {
            get { return new RelayCommand(() => this.Close()); }
        }

        public ICommand RestartCommand
        {
            get { return new RelayCommand(() => this.Restart()); }
        }

        public RelayCommand BackCommand
        {
            get { return new RelayCommand(() => this.Back()); }
        }

        public RelayCommand NextCommand
        {
            // Leaving the license page requires acceptance. On every other page Next is always
            // enabled.
            get { return new RelayCommand(() => this.Next(), () => this.IsLicenseAccepted || this.CurrentViewState != ViewStates.LicenseAcceptance); }
        }

        #endregion

        /// <summary>
        /// The label-key properties return resource keys, not text. The view resolves them, and
        /// derived view models may override the virtual ones.
        /// </summary>
        public virtual string LongProcessMessageLabelKey
        {
            get
            {
                return "String.LongProcessMessage";
            }
        }

        public virtual string InstallCommandLabelKey
        {
            get
            {
                return "String.Button.Install";
            }
        }

        public virtual string CancelCommandLabelKey
        {
            get
            {
                return "String.Button.Cancel";
            }
        }

        public virtual string CloseCommandLabelKey
        {
            get
            {
                return "String.Button.Close";
            }
        }

        public virtual string MarketHeaderLabelKey
        {
            get
            {
                return "String.MarketSelection.Header";
            }
        }

        public virtual string NextCommandLabelKey
        {
            get
            {
                return "String.Button.Next";
            }
        }

        public virtual string BackCommandLabelKey
        {
            get
            {
                return "String.Button.Back";
            }
        }

        public virtual string ModifyCommandLabelKey
        {
            get
            {
                return "String.Button.Modify";
            }
        }

        public virtual string UninstallCommandLabelKey
        {
            get
            {
                return "String.Button.Uninstall";
            }
        }

        public virtual string RepairCommandLabelKey
        {
            get
            {
                return "String.Button.Repair";
            }
        }

        public virtual string LicenseAgreementHeaderLabelKey
        {
            get
            {
                return "String.LicenseAgreement.Header";
            }
        }

        public virtual string LicenseAgreementCheckboxLabelKey
        {
            get
            {
                return "String.LicenseAgreement.Checkbox";
            }
        }

        public virtual string ReadToTheBottomMessageLabelKey
        {
            get
            {
                return "String.LicenseAgreement.ReadToTheBottomMessage";
            }
        }

        public string RestartCommandLabelKey
        {
            get
            {
                return "String.Button.Restart";
            }
        }

        public string RetryCommandLabelKey
        {
            get
            {
                return "String.Button.Retry";
            }
        }

        /// <summary>
        /// Builds the third-party license list: a header, then one template line per entry. The
        /// template gets the package name, the license name and the license URI as {0}, {1} and
        /// {2}.
        /// </summary>
        private string CreateSoupText()
        {
            var soupText = PhoenixStringProviderExtension.GetString("String.LicenseAgreement.SoupList.Header");
            var template = PhoenixStringProviderExtension.GetString("String.LicenseAgreement.SoupList.Template.Format(Name.License.Uri)");
            try
            {
                // Reads an embedded JSON resource from the assembly that contains FittingBA.
                var licenses = LicenseJson.DeserializeJson(typeof(FittingBA).Assembly, "Phoenix.BrandBootstrapper.AllLicensesInfo.json");
                foreach (LicenseJson.License license in licenses)
                {
                    soupText += string.Format(template, license.NupkgName, license.LicenseName, license.LicenseUri);
                }
            }
            catch (Exception exc)
            {
                // On any read or format error the failure is only logged. The text built so far is
                // returned, which is at least the header.
                this.model.Log(LogLevel.Error, "Could not read soup list: " + exc);
            }

            return soupText;
        }

        public virtual string LicenseAgreement
        {
            get
            {
                // Rebuilt on every read, including a new read of the embedded license list.
                return PhoenixStringProviderExtension.GetString("String.LicenseAgreement") + this.CreateSoupText();
            }
        }

        public virtual string FolderSelectionHeaderLabelKey
        {
            get
            {
                return "String.FolderSelection.Header";
            }
        }

        public virtual string FolderSelectionButtonLabelKey
        {
            get
            {
                return "String.FolderSelection.Button";
            }
        }

        public virtual string ShowInstallationLogLabelKey
        {
            get
            {
                return "String.Button.ShowInstallationLog";
            }
        }
    }
}

/*
 * Shows a dialog for a failed link to instruments or to their communication medium. Initialize
 * takes a CommunicationErrorData as its state and reads the last used medium. It then turns the
 * error code into a localized heading (ErrorLabel) and a list of levelled help steps (Messages),
 * which the nested MessageCollection builds. Retry closes the dialog with true and runs the
 * caller's retry action; No Connection disconnects one or both sides and closes it with false.
 * While the dialog is open, connection-status events close it once an instrument reports
 * connected, or rebuild the texts when both sides have lost the link, and remote-assistance events
 * re-check whether Retry may run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.CommunicationError
{
    /// <summary>
    /// Not a singleton, so each dialog gets its own instance with its own ErrorData, medium
    /// snapshot and closing flag.
    /// </summary>
    [Export(typeof(CommunicationErrorViewModel), IsSingleton = false)]
    public class CommunicationErrorViewModel : PhoenixViewModelBase, ILoggable
    {
        private readonly Lazy<ICommunicationDevicesProvider> communicationDevicesProvider;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<ITelririaProgrammerManager> telririaProgrammerManager;
        /// <summary>
        /// Set once in the constructor and only read afterwards; HelpId and ExecuteNoConnection
        /// both test the error code against it.
        /// </summary>
        private readonly CommunicationErrorCode[] errorCodesRequiringAllSidesDisconnect;
        /// <summary>
        /// Kept so that InitializeCanRetry and the remote-assistance handler can call Refresh on
        /// it; it is only assigned in AddCommands, so those calls need AddCommands to have run
        /// first.
        /// </summary>
        private UICommand retryCommand;
        /// <summary>
        /// Cached answer of the connect manager for the active session, recomputed on Initialize
        /// and on every connection-status event that does not close the dialog.
        /// </summary>
        private bool canRetry;
        /// <summary>
        /// Snapshot of the last communication device, taken in Initialize and not updated by the
        /// event handlers; the label, key and message builders all dereference it.
        /// </summary>
        private CommunicationMediumData currentMedium;
        /// <summary>
        /// Set on the first Connected event so that DialogResult is set only once; nothing in this
        /// class resets it.
        /// </summary>
        private bool isClosing;
        private readonly Lazy<ILogging<CommunicationErrorViewModel>> logging;

        /// <summary>
        /// Read when AddCommands builds the Retry command, so a derived class has to change it
        /// before the commands are added for the new label to show.
        /// </summary>
        protected string RetryResourceKey { get; set; }

        /// <summary>
        /// Null when Initialize gets a null state; each builder that reads it is reached only after
        /// InitializeCommunicate has checked for that.
        /// </summary>
        public CommunicationErrorData ErrorData { get; set; }

        public ILogging Logging => logging?.Value;

        // The constructor the [Export]ed class and TransferSettingsCommunicationErrorViewModel call (six services and the
        // optional logging; the fitting session comes from the view-model support, as in CommunicationMediumPreferencesViewModel).
        // No caller shows which codes need every side disconnected: none is listed, so the dialog drops the failing side only,
        // unless both sides lost the link or a remote visit is going on (ExecuteNoConnection).
        [ImportingConstructor]
        public CommunicationErrorViewModel(
            Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IConnectManager> connectManager,
            Lazy<ITelririaProgrammerManager> telririaProgrammerManager,
            [Instance(IsOptional = true)] Lazy<ILogging<CommunicationErrorViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.communicationDevicesProvider = communicationDevicesProvider;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.selectionSupport = selectionSupport;
            this.provideFittingSession = viewModelSupport.ProvideFittingSession;
            this.connectManager = connectManager;
            this.telririaProgrammerManager = telririaProgrammerManager;
            this.logging = logging;
            this.errorCodesRequiringAllSidesDisconnect = Array.Empty<CommunicationErrorCode>();
            this.RetryResourceKey = "String.Common.Command.Retry.Label";
        }

        #region PhoenixViewModelBase methods

        /// <summary>
        /// The order matters: ErrorData is set before base initialization, and currentMedium is
        /// read before InitializeCommunicate because the label and message builders dereference it.
        /// </summary>
        public override void Initialize(object state)
        {
            // Empties the command list so that it holds only the commands added after this point.
            Commands.Clear();
            // A state of another type throws InvalidCastException here; a null state leaves
            // ErrorData null, and then no label or messages are built.
            ErrorData = (CommunicationErrorData)state;

            base.Initialize(state);

            currentMedium = communicationDevicesProvider.Value.LastCommunicationDevice;

            InitializeCommunicate();
            // Needs retryCommand to exist already, since it calls Refresh on it after recomputing
            // canRetry.
            InitializeCanRetry();
        }

        private void InitializeCommunicate()
        {
            // With no error data, ErrorLabel and Messages keep their earlier values, which are
            // unset on a fresh instance.
            if (ErrorData == null)
            {
                return;
            }

            if (ErrorData.ErrorInfo == null)
            {
                this.Log().Debug("Missing ErrorInfo property, fallback to CommunicationErrorCode.InstrumentIsNotAvailable");
            }

            // The fallback code leads to the general label and the general troubleshooting steps,
            // the same as a real InstrumentIsNotAvailable error.
            var code = ErrorData.ErrorInfo == null ? CommunicationErrorCode.InstrumentIsNotAvailable : ErrorData.ErrorInfo.ErrorCode;

            ErrorLabel = CreateErrorLabel(code);
            Messages = CreateMessages(code);
        }

        public override void CleanupAfterClosing()
        {
            // Runs the caller's close action, if there is one, before the base cleanup; a missing
            // ErrorData or action is skipped.
            ErrorData?.CloseAction?.Invoke();
            base.CleanupAfterClosing();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Help and Save support file go on the left and are added in every case except a
            // release-package pairing error.
            if (ShouldAddHelpAndSaveSupportFileCommands())
            {
                Commands.Add(new UICommand(this.ExecuteHelp, this.CanExecuteHelp, this.IsHelpAvailable)
                {
                    Id = "Help",
                    LabelKey = "String.Common.Command.Help.Label",
                    Alignment = ButtonAlignment.Left
                });

                // Wraps the shared SaveSupportFile command, so its behaviour comes from that
                // command and this copy only sets id, label and position.
                Commands.Add(new UICommand(GetCommand("SaveSupportFile"))
                {
                    Id = "SaveSupportFile",
                    LabelKey = "String.Common.Command.SaveSupportFile.Label",
                    Alignment = ButtonAlignment.Left
                });
            }

            // Availability and execution of Retry share one test (CanExecuteRetry), so it depends
            // on the connect manager and on remote assistance not blocking execution.
            this.retryCommand = new UICommand(ExecuteRetry, CanExecuteRetry, IsRetryAvailable)
            {
                Id = "Retry",
                LabelKey = RetryResourceKey,
                IsPreferred = IsFeatureEnabled(FeatureName.MiniAppEnabled)
            };
            Commands.Add(this.retryCommand);

            // No Connection has no can-execute or availability test here, so it can be used at any
            // time.
            Commands.Add(new UICommand(ExecuteNoConnection)
            {
                Id = "NoConnection",
                LabelKey = "String.Common.Command.NoConnection.Label"
            });
        }

        /// <summary>
        /// The three help members delegate to the shared OpenHelp command and pass HelpId, so the
        /// topic follows the current error code.
        /// </summary>
        private bool IsHelpAvailable() => GetCommand("OpenHelp").IsAvailable();

        private bool CanExecuteHelp() => GetCommand("OpenHelp").CanExecute(HelpId);

        private void ExecuteHelp() => TryExecuteCommand("OpenHelp", HelpId);

        private bool ShouldAddHelpAndSaveSupportFileCommands()
        {
            if (ErrorData == null)
            {
                return true;
            }

            // A null ErrorInfo gives a null code, which differs from ReleasePackagePairingError,
            // so the commands are added.
            CommunicationErrorCode? code = ErrorData.ErrorInfo?.ErrorCode;

            return code != CommunicationErrorCode.ReleasePackagePairingError;
        }

        public override string HelpId
        {
            get
            {
                // A missing code becomes the enum's default value through GetValueOrDefault before
                // the list lookup.
                CommunicationErrorCode? code = ErrorData?.ErrorInfo?.ErrorCode;

                // Codes not in the all-sides list get the single-instrument topic; listed codes
                // get the general no-connection topic.
                if (!errorCodesRequiringAllSidesDisconnect.Contains(code.GetValueOrDefault()))
                    return "Help.45A_Connection_NoConnectionToHI";

                return "Help.45_Connection_NoConnection";
            }
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // Paired with the unsubscribes below; both handlers are registered on the current
            // thread.
            SubscribeToEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged, EventThread.CurrentThread);
            SubscribeToEvent<RemoteAssistanceBlockingExecutionChangedEvent>(OnRemoteAssistanceBlockingExecutionChanged, EventThread.CurrentThread);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChanged);
            UnsubscribeFromEvent<RemoteAssistanceBlockingExecutionChangedEvent>(OnRemoteAssistanceBlockingExecutionChanged);
        }

        #endregion PhoenixViewModelBase methods

        #region Properties

        public string ErrorLabel
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Only the builders in this class can replace the list; the view sees each rebuild through
        /// the backing-value change.
        /// </summary>
        public IList<Message> Messages
        {
            get { return GetBackingValue<IList<Message>>(); }
            private set { SetBackingValue(value); }
        }

        #endregion Properties

        #region Create Label

        /// <summary>
        /// Four codes share the side-aware general label; the rest look up a fixed key, and codes
        /// GetErrorKey does not know give a null key.
        /// </summary>
        private string CreateErrorLabel(CommunicationErrorCode code)
        {
            switch (code)
            {
                case CommunicationErrorCode.InstrumentIsNotAvailable:
                case CommunicationErrorCode.NoahLinkLowBattery:
                case CommunicationErrorCode.RemoteConnectionLost:
                case CommunicationErrorCode.RemoteBluetoothOff:
                    return this.CreateGeneralErrorLabel();
                case CommunicationErrorCode.ConnectionTimeout:
                    // Timeout text depends on the medium; every medium other than the Telriria
                    // programmer falls back to the detect-connect text.
                    return this.GetMediumConnectionTimeoutErrorLabel(this.currentMedium.Medium);
                default:
                    {
                        var errorKey = GetErrorKey(code);
                        return GetLocalizedString(errorKey);
                    }
            }
        }

        /// <summary>
        /// Maps a code to its localized key; ReceiverIsNotAvailable and
        /// CommunicationMediumIsNotAvailable also look at the side or the current medium, and
        /// unlisted codes return null.
        /// </summary>
        private string GetErrorKey(CommunicationErrorCode code)
        {
            switch (code)
            {
                case CommunicationErrorCode.ConnectionLost:
                case CommunicationErrorCode.UnknownError:
                    return "String.CommunicationError.Error.DetectConnect";
                case CommunicationErrorCode.WrongInstrument:
                    return "String.CommunicationError.Error.WrongInstrument";
                case CommunicationErrorCode.InstrumentSessionIsNotAvailable:
                    return "String.CommunicationError.Error.InstrumentSessionIsNotAvailable";
                case CommunicationErrorCode.LowBattery:
                    return "String.CommunicationError.Error.InstrumentLowBattery";
                case CommunicationErrorCode.NoahLinkSwitchedOff:
                    return "String.CommunicationError.Error.NoahLinkSwitchedOff";
                case CommunicationErrorCode.UnableToAccessMedium:
                    return "String.CommunicationError.Error.UnableToAccessMedium";
                case CommunicationErrorCode.FailedToBondWithInstrument:
                    return "String.CommunicationError.Error.FailedToBondWithInstrument";
                case CommunicationErrorCode.ReleasePackagePairingError:
                    return "String.CommunicationError.Error.MissingReleasePackage";
                case CommunicationErrorCode.ReceiverIsNotAvailable:
                    // With a side the enum name is appended, e.g. Left gives
                    // "String.CommunicationError.Error.ReceiverIsNotAvailable.Left"; without one
                    // the plain key is used.
                    StrictSide? side = ErrorData.Side;
                    if (side.HasValue)
                    {
                        return "String.CommunicationError.Error.ReceiverIsNotAvailable." + side.Value;
                    }
                    else
                    {
                        return "String.CommunicationError.Error.ReceiverIsNotAvailable";
                    }
                case CommunicationErrorCode.CommunicationMediumIsNotAvailable:
                    // Each named medium has its own key, and any other medium falls back to the
                    // plain CommunicationMediumIsNotAvailable key.
                    switch (currentMedium.Medium)
                    {
                        case CommunicationMedium.HIPRO3:
                            return "String.CommunicationError.Error.CommunicationMediumIsNotAvailable.HIPRO";
                        case CommunicationMedium.ExpressLink:
                            return "String.CommunicationError.Error.CommunicationMediumIsNotAvailable.ExpressLink";
                        case CommunicationMedium.NoahLinkWireless:
                            return "String.CommunicationError.Error.CommunicationMediumIsNotAvailable.NoahLinkWireless";
                        case CommunicationMedium.TelririaProgrammer:
                            return "String.CommunicationError.Error.CommunicationMediumIsNotAvailable.TelririaProgrammer";
                        case CommunicationMedium.RA:
                            return "String.CommunicationError.Error.CommunicationMediumIsNotAvailable.Ra";
                        default:
                            return "String.CommunicationError.Error.CommunicationMediumIsNotAvailable";
                    }
                case CommunicationErrorCode.CorruptedInstrument:
                    return "String.CommunicationError.Error.CorruptedInstrument";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only the Telriria programmer gets a medium-specific text; the label is filled from the
        /// medium name, and also from the peer id when the programmer is not remote.
        /// </summary>
        private string GetMediumConnectionTimeoutErrorLabel(CommunicationMedium medium)
        {
            if (medium == CommunicationMedium.TelririaProgrammer)
            {
                // For a remote programmer the format takes only the medium label, so no peer id is
                // fetched.
                if (telririaProgrammerManager.Value.IsRemote())
                {
                    return string.Format(
                        GetLocalizedString("String.CommunicationError.Error.MediumConnectionTimeout.Format(Medium)"),
                        GetMediumLabel(medium)
                    );
                }

                // For a local programmer the format takes two arguments: {0} is the medium label
                // and {1} the formatted peer id from the programmer manager.
                return string.Format(
                    GetLocalizedString("String.CommunicationError.Error.MediumConnectionTimeout.Format(Medium.PeerId)"),
                    GetMediumLabel(medium),
                    telririaProgrammerManager.Value.GetFormattedPeerId()
                );
            }
            else
            {
                return GetLocalizedString("String.CommunicationError.Error.DetectConnect");
            }
        }

        /// <summary>
        /// Virtual so that a derived dialog can replace the general label; it reads ErrorData
        /// without a null check, which the caller path guarantees.
        /// </summary>
        protected virtual string CreateGeneralErrorLabel()
        {
            var side = this.ErrorData.Side;
            string mediumString = GetMediumLabel(this.currentMedium.Medium);

            // Domain specific info about missing connections and connection lost
            if (this.ErrorData.BothInstrumentsHaveConnectionLost)
            {
                string bothFormatString = GetLocalizedString("String.CommunicationError.Error.General.Both.Format(Medium)");
                // When both sides lost the link, this wins over any single side, and the format
                // takes only the medium label.
                return string.Format(CultureInfo.InvariantCulture, bothFormatString, mediumString);
            }
            else if (side != null)
            {
                // The side name comes from the enum name, e.g. a Right side with HIPRO3 looks up
                // "String.Common.SideName.Right" and "String.CommunicationMedium.HIPRO3".
                string sideLabel = GetLocalizedString("String.Common.SideName." + side.ToString());
                string generalErrorFormatString = GetLocalizedString("String.CommunicationError.Error.General.Format(Side.Medium)");
                this.Log().Debug($"Side specific information about communication error: Side={side.Value}, medium={this.currentMedium.Medium}");
                return string.Format(CultureInfo.InvariantCulture, generalErrorFormatString, sideLabel, mediumString);
            }
            else
            {
                this.Log().Debug("Missing information about communication error side. General info displayed instead of side specific");
                return GetLocalizedString("String.CommunicationError.Error.General");
            }
        }

        /// <summary>
        /// Builds the key from the enum name, e.g. ExpressLink gives
        /// "String.CommunicationMedium.ExpressLink".
        /// </summary>
        private string GetMediumLabel(CommunicationMedium medium)
        {
            var key = "String.CommunicationMedium." + medium.ToString();

            return GetLocalizedString(key);
        }

        #endregion Create Label

        #region Create Message

        /// <summary>
        /// Builds the steps for a code: level 1 entries are top steps and level 2 entries sit under
        /// them, and some are kept only when the rechargeable, charger, SSC or Telriria flags fit.
        /// Unknown codes give null.
        /// </summary>
        protected virtual Message[] CreateMessages(CommunicationErrorCode code)
        {
            StrictSide? side = ErrorData.Side;
            // Without a side there is no instrument key, so the SSC check, the DAI check and the
            // rechargeable flag all come out false.
            InstrumentKey instrumentKey = side.HasValue ? selectionSupport.Value.Instruments[side.Value] : null;
            bool isSscDevice = instrumentKey?.SmartSpeakerModuleData != null;
            
            bool isRechargeable = side.HasValue && InstrumentFeatures.IsRechargeable(instrumentKey);
            bool isFittingInTheChargerSupported = EvaluateCondition("IsFittingInTheChargerSupported", instrumentKey);
            // The two charger flags exclude each other, and both are false for a non-rechargeable
            // instrument, so at most one charger-related variant shows.
            bool showFittingInTheChargerMessage = isRechargeable && isFittingInTheChargerSupported;
            bool showFittingOutsideTheChargerMessage = isRechargeable && !isFittingInTheChargerSupported;

            switch (code)
            {
                // Example: a rechargeable instrument without fitting-in-the-charger gives five
                // entries (Unknown.1, Rechargeable.1.1, 1.2, a blank line and the notification),
                // while a non-rechargeable one gives three (Unknown.1, 1.1, 1.2).
                case CommunicationErrorCode.UnknownError:
                    return new MessageCollection()
                        .Add("String.CommunicationError.Message.Unknown.1", 1)
                        .Add("String.CommunicationError.Message.Unknown.1.1", 2, !isRechargeable)
                        .Add("String.CommunicationError.Message.Unknown.Rechargeable.1.1", 2, isRechargeable)
                        .Add("String.CommunicationError.Message.Unknown.1.2", 2)
                        .AddBlankLine(1, isRechargeable)
                        .Add("String.CommunicationError.Message.Rechargeable.Notification", 1, showFittingOutsideTheChargerMessage);
                case CommunicationErrorCode.ConnectionLost:
                    return new MessageCollection()
                        .Add("String.CommunicationError.Message.DetectConnect.1", 1);
                case CommunicationErrorCode.InstrumentIsNotAvailable:
                    // Step 1.5 needs a known side, a wireless medium and an instrument with a DAI
                    // connector.
                    bool isPossibleForSscQuery = side != null
                    && currentMedium.IsWireless
                    && InstrumentFeatures.HasDAIConnector(instrumentKey);

                    // During a remote-assistance visit the RA steps replace the general list
                    // entirely and end with a blank line and a closing RA note.
                    if (remoteAssistanceStatus.Value.IsVisitStarted)
                    {
                        return new MessageCollection()
                            .Add("String.CommunicationError.Message.General.Ra.1", 1)
                            .Add("String.CommunicationError.Message.General.Ra.1.1", 2)
                            .Add("String.CommunicationError.Message.General.Ra.1.2", 2)
                            .Add("String.CommunicationError.Message.General.Ra.1.3", 2, !isRechargeable)
                            .Add("String.CommunicationError.Message.General.Ra.Rechargeable.1.3", 2, isRechargeable)
                            .Add("String.CommunicationError.Message.General.Ra.1.4", 2)
                            .Add("String.CommunicationError.Message.General.Ra.1.5", 2)
                            .Add("String.CommunicationError.Message.General.1.5", 2, isPossibleForSscQuery)
                            .Add("String.CommunicationError.Message.General.Ra.1.6", 2)
                            .Add("String.CommunicationError.Message.General.1.6", 2, isSscDevice)
                            .AddBlankLine(1, isRechargeable)
                            .Add("String.CommunicationError.Message.Rechargeable.Notification", 1, showFittingOutsideTheChargerMessage)
                            .AddBlankLine()
                            .Add("String.CommunicationError.Message.General.Ra.2", 1);
                    }
                    // The general step 1.3 is skipped for the Telriria programmer.
                    var isTelririaProgrammer = currentMedium.Medium == CommunicationMedium.TelririaProgrammer;
                    // Exactly one variant of step 1.4 shows: plain for non-rechargeable,
                    // rechargeable for fitting outside the charger, charger-specific when fitting
                    // in the charger is supported.
                    return new MessageCollection()
                        .Add("String.CommunicationError.Message.General.1", 1)
                        .Add("String.CommunicationError.Message.General.1.1", 2)
                        .Add("String.CommunicationError.Message.General.1.2", 2)
                        .Add("String.CommunicationError.Message.General.1.3", 2, !isTelririaProgrammer)
                        .Add("String.CommunicationError.Message.General.1.4", 2, !isRechargeable)
                        .Add("String.CommunicationError.Message.General.Rechargeable.1.4", 2, showFittingOutsideTheChargerMessage)
                        .Add("String.CommunicationError.Message.General.FittingInTheCharger.1.4", 2, showFittingInTheChargerMessage)
                        .Add("String.CommunicationError.Message.General.1.5", 2, isPossibleForSscQuery)
                        .Add("String.CommunicationError.Message.General.1.6", 2, isSscDevice)
                        .AddBlankLine(1, isRechargeable)
                        .Add("String.CommunicationError.Message.Rechargeable.Notification", 1, showFittingOutsideTheChargerMessage);
                case CommunicationErrorCode.WrongInstrument:
                    return new MessageCollection()
                        .Add("String.CommunicationError.Message.WrongInstrument.1", 1);
                case CommunicationErrorCode.InstrumentSessionIsNotAvailable:
                    return new MessageCollection()
                        .Add("String.CommunicationError.Message.InstrumentSessionIsNotAvailable.1", 1);
                case CommunicationErrorCode.LowBattery:
                    // Nullable comparisons: with no side none of the four lines is added; with a
                    // side exactly one matches, picked by side and by rechargeable.
                    return new MessageCollection()
                        .Add("String.CommunicationError.Message.InstrumentLowBattery.Rechargeable.Left.1", 1, side == StrictSide.Left && isRechargeable)
                        .Add("String.CommunicationError.Message.InstrumentLowBattery.Rechargeable.Right.1", 1, side == StrictSide.Right && isRechargeable)
                        .Add("String.CommunicationError.Message.InstrumentLowBattery.Left.1", 1, side == StrictSide.Left && !isRechargeable)
                        .Add("String.CommunicationError.Message.InstrumentLowBattery.Right.1", 1, side == StrictSide.Right && !isRechargeable)
                        .AddBlankLine(1, isRechargeable)
                        .Add("String.CommunicationError.Message.Rechargeable.Notification", 1, showFittingOutsideTheChargerMessage);
                case CommunicationErrorCode.NoahLinkLowBattery:
                    return new MessageCollection()
                        .Add("String.CommunicationError.Message.NoahLinkLowBattery.1", 1)
                        .Add("String.CommunicationError.Message.NoahLinkLowBattery.1.1", 2)
                        .Add("String.CommunicationError.Message.NoahLinkLowBattery.1.2", 2)
                        .Add("String.CommunicationError.Message.NoahLinkLowBattery.1.3", 2);
                case CommunicationErrorCode.NoahLinkSwitchedOff:
                    return new MessageCollection()
                        .Add("String.CommunicationError.Message.NoahLinkSwitchedOff.1", 1)
                        .Add("String.CommunicationError.Message.NoahLinkSwitchedOff.1.1", 2)
                        .Add("String.CommunicationError.Message.NoahLinkSwitchedOff.1.2", 2)
                        .Add("String.CommunicationError.Message.NoahLinkSwitchedOff.1.3", 2)
                        .Add("String.CommunicationError.Message.NoahLinkSwitchedOff.1.4", 2);
                case CommunicationErrorCode.UnableToAccessMedium:
                    return new MessageCollection()
                        .Add("String.CommunicationError.Message.UnableToAccessMedium.1", 1)
                        .Add("String.CommunicationError.Message.UnableToAccessMedium.1.1", 2)
                        .Add("String.CommunicationError.Message.UnableToAccessMedium.1.2", 2);
                case CommunicationErrorCode.FailedToBondWithInstrument:
                    return new MessageCollection()
                        .Add("String.CommunicationError.Message.FailedToBondWithInstrument.1", 1)
                        .Add("String.CommunicationError.Message.FailedToBondWithInstrument.1.1", 2);
                // The steps follow the snapshot medium, as the heading key does, so heading and
                // steps always refer to the same medium.
                case CommunicationErrorCode.CommunicationMediumIsNotAvailable:
                    switch (currentMedium.Medium)
                    {
                        case CommunicationMedium.HIPRO3:
                            return new MessageCollection()
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.HIPRO", 1)
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.1.HIPRO", 2)
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.2.HIPRO", 2)
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.3.HIPRO", 2)
                                     .AddBlankLine()
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.2.HIPRO", 1);
                        case CommunicationMedium.ExpressLink:
                            return new MessageCollection()
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.ExpressLink", 1)
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.1.ExpressLink", 2)
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.2.ExpressLink", 2);
                        case CommunicationMedium.NoahLinkWireless:
                            return new MessageCollection()
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.NoahLinkWireless", 1)
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.1.NoahLinkWireless", 2)
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.2.NoahLinkWireless", 2)
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.3.NoahLinkWireless", 2);
                        case CommunicationMedium.RA:
                            return new MessageCollection()
                                    .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.Ra", 1)
                                    .AddBlankLine()
                                    .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.2.Ra", 1);
                        case CommunicationMedium.TelririaProgrammer:
                            return new MessageCollection()
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.TelririaProgrammer", 1)
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.1.TelririaProgrammer", 2)
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.2.TelririaProgrammer", 2);
                        default:
                            return new MessageCollection()
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1", 1)
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.1", 2)
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.2", 2)
                                     .Add("String.CommunicationError.Message.CommunicationMediumIsNotAvailable.1.3", 2);
                    }
                case CommunicationErrorCode.ReceiverIsNotAvailable:
                    return new MessageCollection()
                             .Add("String.CommunicationError.Message.ReceiverIsNotAvailable.1", 1)
                             .Add("String.CommunicationError.Message.ReceiverIsNotAvailable.1.1", 2)
                             .Add("String.CommunicationError.Message.ReceiverIsNotAvailable.1.2", 2)
                             .Add("String.CommunicationError.Message.ReceiverIsNotAvailable.1.3", 2)
                             .AddBlankLine()
                             .Add("String.CommunicationError.Message.ReceiverIsNotAvailable.2", 1);
                case CommunicationErrorCode.RemoteConnectionLost:
                    return new MessageCollection()
                             .Add("String.CommunicationError.Message.RemoteMediumDisconnected.1", 1)
                             .Add("String.CommunicationError.Message.RemoteMediumDisconnected.1.1", 2)
                             .Add("String.CommunicationError.Message.RemoteMediumDisconnected.1.2", 2)
                             .Add("String.CommunicationError.Message.RemoteMediumDisconnected.1.3", 2);
                case CommunicationErrorCode.RemoteBluetoothOff:
                    return new MessageCollection()
                             .Add("String.CommunicationError.Message.RemoteMediumBluetoothOff.1", 1)
                             .Add("String.CommunicationError.Message.RemoteMediumBluetoothOff.1.2", 2);
                case CommunicationErrorCode.CorruptedInstrument:
                    return new MessageCollection()
                             .Add("String.CommunicationError.Message.CorruptedInstrument", 1);

                // A null list here also results when ErrorInfo names a code this switch does not
                // handle.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Collects messages in call order; each Add returns the same instance so a whole list is
        /// one chain, and false applicability skips the entry while keeping the chain going.
        /// </summary>
        class MessageCollection
        {
            private List<Message> messages = new List<Message>();

            public MessageCollection Add(string labelKey, int level, bool isApplicable = true)
            {
                if (isApplicable)
                {
                    this.messages.Add(new Message { LabelKey = labelKey, Level = level });
                }

                return this;
            }
            /// <summary>
            /// A blank line carries an empty Label instead of a LabelKey, and defaults to level 1.
            /// </summary>
            public MessageCollection AddBlankLine(int level = 1, bool isApplicable = true)
            {
                if (isApplicable)
                {
                    this.messages.Add(new Message { Label = string.Empty, Level = level });
                }

                return this;
            }

            private Message[] ToArray()
            {
                return this.messages.ToArray();
            }

            /// <summary>
            /// The implicit conversion lets the builders return a chain directly as Message[]; each
            /// conversion copies the list into a new array.
            /// </summary>
            public static implicit operator Message[](MessageCollection collection) => collection.ToArray();
        }
        #endregion Create Message

        /// <summary>
        /// Closes the dialog with true once a connection reports Connected; otherwise it may
        /// upgrade the error to both sides lost, and then always recomputes canRetry.
        /// </summary>
        private void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
        {
            // The flag makes the close happen once; the early return skips the retry recompute on
            // a dialog that is closing.
            if (!isClosing && e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.Connected))
            {
                isClosing = true;
                DialogResult = true;
                return;
            }
            else if (ErrorData != null && !ErrorData.BothInstrumentsHaveConnectionLost && e.ConnectionInfo.HasBoth())
            {
                // The ErrorCode from an instrument will only indicate connection lost for one side
                // This code exists to update the the information about a connection lost on the other side
                if (e.ConnectionInfo.All(x => x.ConnectionStatus == InstrumentConnectionStatus.ConnectionLost))
                {
                    // The flag is set before the texts are rebuilt, so CreateGeneralErrorLabel
                    // picks the both-sides format, and the branch cannot run twice because it
                    // checks the flag first.
                    ErrorData.BothInstrumentsHaveConnectionLost = true;
                    InitializeCommunicate();
                }
            }

            this.InitializeCanRetry();
        }

        /// <summary>
        /// With no side known, nothing is disconnected; in every case the dialog closes with false
        /// and InstrumentsDisconnectedEvent is published.
        /// </summary>
        private void ExecuteNoConnection()
        {
            if (this.ErrorData?.Side != null)
            {
                CommunicationErrorCode? error = ErrorData.ErrorInfo?.ErrorCode;

                // All sides are disconnected for a listed code, when both sides lost the link, or
                // while a remote-assistance visit is running.
                if (errorCodesRequiringAllSidesDisconnect.Any(x => x == error)
                    || (ErrorData?.BothInstrumentsHaveConnectionLost ?? false)
                    || (remoteAssistanceStatus.Value.IsVisitStarted))
                {
                    connectManager.Value.Disconnect(this.ActiveFittingSessionId, false, false);
                }
                else if (error != CommunicationErrorCode.ReceiverIsNotAvailable)
                {
                    // Otherwise only the failing side is dropped, except for
                    // ReceiverIsNotAvailable, where no disconnect call is made.
                    connectManager.Value.Disconnect(this.ActiveFittingSessionId, new[] { this.ErrorData.Side.Value }, false, false);
                }
            }

            this.DialogResult = false;

            PublishEvent(new InstrumentsDisconnectedEvent());
        }

        private void ExecuteRetry()
        {
            // The dialog result is set before the retry action runs, so the action starts with the
            // dialog already marked as accepted.
            DialogResult = true;
            this.ErrorData?.RetryAction?.Invoke();
        }

        private bool CanExecuteRetry()
        {
            // Retry needs both the connect manager's answer, cached in canRetry, and remote
            // assistance not blocking execution.
            return this.canRetry && !remoteAssistanceStatus.Value.IsBlockingExecution;
        }

        private bool IsRetryAvailable()
        {
            return CanExecuteRetry();
        }

        /// <summary>
        /// Refresh makes the command re-evaluate CanExecuteRetry, which reads IsBlockingExecution
        /// live.
        /// </summary>
        private void OnRemoteAssistanceBlockingExecutionChanged(RemoteAssistanceBlockingExecutionChangedEvent obj)
        {
            retryCommand.Refresh();
        }

        private void InitializeCanRetry()
        {
            // Asks the connect manager about the session from the fitting-session provider, then
            // refreshes the command so the button reflects the new value.
            canRetry = connectManager.Value.CanRetry(provideFittingSession.Value.SessionId);
            retryCommand.Refresh();
        }
    }
}

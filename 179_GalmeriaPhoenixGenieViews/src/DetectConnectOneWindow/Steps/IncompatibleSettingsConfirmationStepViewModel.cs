/*
 * Shows one informational confirmation for a binaural-settings incompatibility as a one-window
 * step and, when Ok is pressed, moves the flow on and reports the decision. Configure turns an
 * Incompatibility into a BinauralSettingsType and stores it in settingType. Initialize then reads
 * settingType to build the header and content messages, so Configure has to run before Initialize.
 * The Ok command calls the continue callback and then sends one BinauralConflictDecision for that
 * setting type to the decision collector.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Syrora.AudiologyService; // BinauralSettingsType (as 174's connect-flow files name it)

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    /// <summary>
    /// Registered with IsSingleton = false, so each resolve produces a new step, and each one holds
    /// its own settingType.
    /// </summary>
    [Export(new[] { typeof(IncompatibleSettingsConfirmationStepViewModel), typeof(IIncompatibleSettingsConfirmationStepViewModel) }, IsSingleton = false)]
    public class IncompatibleSettingsConfirmationStepViewModel
        : PhoenixViewModelBase, IIncompatibleSettingsConfirmationStepViewModel
    {
        public bool CanPreviewSelectedInstruments => true;

        public bool DisplaySelectedInstrumentDetails => false;

        public bool CanChangeFittingLevel => false;

        public bool CanDisplayNotifications => false;

        public bool ShallUpdateDemoFlexUpdateButtonDescription => false;

        public bool CanCancel => false;

        // A new, default-constructed ReadOnlySideable is returned on every read.
        public ReadOnlySideable<bool> CanChangeSelection => new ReadOnlySideable<bool>();

        public string FooterLabel => null;

        // Implemented explicitly, so the help id can only be reached through the step interface.
        string IOneWindowStepViewModel.HelpId => "Help.7_Detection";

        public string MessageIconKey => null;

        // Stored through the base backing-value mechanism and assigned once by
        // UpdateHeaderMessageLine during Initialize.
        public Message HeaderMessageLine
        {
            get => GetBackingValue<Message>();
            set => SetBackingValue(value);
        }

        // Assigned by UpdateContentMessageLines during Initialize, and always holds exactly one
        // message.
        public IEnumerable<Message> ContentMessageLines
        {
            get => GetBackingValue<IEnumerable<Message>>();
            set => SetBackingValue(value);
        }

        public IReadOnlyCollection<string> NotificationsFilter { get; } = Array.Empty<string>();

        private readonly IBinauralSettingsDecisionCollector binauralSettingsDecisionCollector;
        // Kept lazy because Value is read only in the tinnitus branch of
        // UpdateContentMessageLines; the selective-calling case never creates the manager.
        private readonly Lazy<ITinnitusManager> tinnitusManager;
        // Supplied by callers through the Factory delegate below, while the other constructor
        // arguments come from composition.
        private readonly Action continueCallback;

        // Written only by Configure. UpdateHeaderMessageLine, UpdateContentMessageLines and
        // ExecuteOk all read it.
        private BinauralSettingsType settingType;

        [ImportingConstructor]
        public IncompatibleSettingsConfirmationStepViewModel(
            Action continueCallback,
            IBinauralSettingsDecisionCollector binauralSettingsDecisionCollector,
            Lazy<ITinnitusManager> tinnitusManager,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.continueCallback = continueCallback;
            this.binauralSettingsDecisionCollector = binauralSettingsDecisionCollector;
            this.tinnitusManager = tinnitusManager;
        }

        /// <summary>
        /// Configures the view model to display the given incompatibility.
        /// </summary>
        /// <param name="incompatibility">The incompatibility to display</param>
        public void Configure(Incompatibility incompatibility)
        {
            settingType = ToBinauralSettingsType(incompatibility);
        }

        // Only TinnitusMasker and UnsupportedSelectiveCalling are mapped. Any other value throws
        // NotSupportedException, so Configure fails and settingType keeps its previous value.
        private BinauralSettingsType ToBinauralSettingsType(Incompatibility incompatibility)
        {
            switch (incompatibility)
            {
                case Incompatibility.TinnitusMasker:
                    return BinauralSettingsType.TinnitusInBinauralSettings;
                case Incompatibility.UnsupportedSelectiveCalling:
                    return BinauralSettingsType.UnsupportedSelectiveCalling;
                default:
                    throw new NotSupportedException(
                        $"Unsupported incompatibility: {incompatibility}.");
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Both builders switch on settingType, and each throws NotSupportedException for a
            // type it does not handle.
            UpdateHeaderMessageLine();
            UpdateContentMessageLines();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Ok is the only command this step adds on top of the base commands, and it is marked
            // preferred.
            var okCommand = new UICommand(ExecuteOk)
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label",
                IsPreferred = true
            };
            Commands.Add(okCommand);
        }

        private void ExecuteOk()
        {
            // The callback runs first, and only then is the decision reported. A callback that
            // throws therefore stops the decision from being sent.
            continueCallback();
            // Each step reports exactly one decision, whose Conflict is the setting type chosen in
            // Configure.
            binauralSettingsDecisionCollector.UserDecisionProvided(
                new[] { new BinauralConflictDecision { Conflict = settingType } });
        }

        private void UpdateHeaderMessageLine()
        {
            switch (settingType)
            {
                case BinauralSettingsType.TinnitusInBinauralSettings:
                    HeaderMessageLine = new Message
                    {
                        LabelKey = "String.IncompatibleSettings.TinnitusForcedOff.Header",
                        Level = MessageLevel.Information
                    };
                    break;
                case BinauralSettingsType.UnsupportedSelectiveCalling:
                    HeaderMessageLine = new Message
                    {
                        LabelKey = "String.Confirmation.UseInSituAudiogramMissmatch.Title",
                        Level = MessageLevel.Information
                    };
                    break;
                default:
                    throw new NotSupportedException($"Unsupported setting type: {settingType}.");
            }
        }

        private void UpdateContentMessageLines()
        {
            switch (settingType)
            {
                case BinauralSettingsType.TinnitusInBinauralSettings:
                    // Only the left side is checked, and the result selects the opposite side's
                    // key. If tinnitus is supported on Left, the Right message key is used;
                    // otherwise the Left key is used.
                    var strictSide = tinnitusManager.Value.IsTinnitusSupportedOnSide(
                            ActiveFittingSessionId, StrictSide.Left)
                                         ? "String.IncompatibleSettings.TinnitusForcedOff.Message.Right"
                                         : "String.IncompatibleSettings.TinnitusForcedOff.Message.Left";

                    ContentMessageLines = new Message[]
                    {
                        new Message
                        {
                            LabelKey = strictSide,
                            Level = MessageLevel.Information
                        }
                    };
                    break;
                case BinauralSettingsType.UnsupportedSelectiveCalling:
                    ContentMessageLines = new Message[]
                    {
                        new Message
                        {
                            LabelKey = "String.Confirmation.UseInSituAudiogramMissmatch.Message",
                            Level = MessageLevel.Information
                        }
                    };
                    break;
                default:
                    throw new NotSupportedException($"Unsupported setting type: {settingType}.");
            }
        }

        // Exposes the inherited Commands collection through the step interface.
        UICollection<IUICommand> IOneWindowStepViewModel.Commands => Commands;

        // Lets callers create the step by passing only the continue callback.
        [ImportingFactory]
        public delegate IIncompatibleSettingsConfirmationStepViewModel Factory(
            Action continueCallback);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AcceptNewSelection
{
    /// <summary>
    /// View model class used to display the AcceptNewSelectionView.
    /// The new selected instrument information is displayed within this view
    /// and the user is prompted to either accept or cancel it.
    /// </summary>
    [Export(typeof(AcceptNewSelectionViewModel), IsSingleton = false)]
    public class AcceptNewSelectionViewModel : ConfirmationDialogViewModelBase, ILoggable
    {
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;

        /// <summary>
        /// Optional parameter used when the logging service is executing unit or performance tests.
        /// </summary>
        private readonly Lazy<ILogging<AcceptNewSelectionViewModel>> logging;

        /// <summary>
        /// Owners whose temporary session holds the selection as it was before the user changed it.
        /// </summary>
        private readonly TemporarySessionOwner[] friendlyTemporarySessionOwners =
        {
            TemporarySessionOwner.CommonOwners.InstrumentSelection
        };

        private bool firmwareUpgradeRequired;

        /// <summary>
        /// Bind message line1 key. Can be overridden by derived view model classes.
        /// </summary>
        protected virtual string MessageLine1Key
        {
            get
            {
                return "String.AcceptNewSelection.Message.Line1";
            }
        }

        /// <summary>
        /// Gets the new selection message single line which will be shown when FF4 enabled
        /// </summary>
        public string NewSelectionMessageSingleLine
        {
            get
            {
                return GetBackingValue<string>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the new selection message line used by the view.
        /// </summary>
        public string NewSelectionMessageLine1
        {
            get
            {
                return GetBackingValue<string>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the new selection message's 2nd line used by the view.
        /// </summary>
        public string NewSelectionMessageLine2
        {
            get
            {
                return GetBackingValue<string>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the logging services in order to log messages.
        /// </summary>
        public ILogging Logging
        {
            get
            {
                return logging?.Value;
            }
        }

        /// <summary>
        /// Initializes the new instance of the <see cref="AcceptNewSelectionViewModel"/> class.
        /// </summary>
        /// <param name="instrumentSelectionManager">Instrument selection manager's lazy instance</param>
        /// <param name="instrumentSelectionSupport">Instrument selection support's lazy instance</param>
        /// <param name="temporarySessionManager">Temporary session manager's lazy instance</param>
        /// <param name="fittingSupport">Fitting Support's lazy instance</param>
        /// <param name="viewModelSupport">View model support's instance</param>
        /// <param name="stringResolver">Phoenix string resolver's lazy instance</param>
        /// <param name="logging">A lazy import of an optional logging service</param>
        [ImportingConstructor]
        public AcceptNewSelectionViewModel(
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IFittingSupport> fittingSupport,
            IViewModelSupport viewModelSupport,
            Lazy<IPhoenixStringResolver> stringResolver,
            [Instance(IsOptional = true)] Lazy<ILogging<AcceptNewSelectionViewModel>> logging = null)
            : base(viewModelSupport)
        {
            // The logging import is optional and may be null, which is why Logging reads it with a
            // null-conditional.
            this.logging = logging;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.instrumentSelectionSupport = instrumentSelectionSupport;
            this.temporarySessionManager = temporarySessionManager;
            this.fittingSupport = fittingSupport;
            this.stringResolver = stringResolver;
        }

        /// <summary>
        /// Executed when the instance is initialized.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Reset on every initialization so a flag left from an earlier display of this dialog
            // cannot leak into the new message.
            firmwareUpgradeRequired = false;

            // Only sessions owned by instrument selection count, so a temporary session opened by
            // any other owner is never taken as the pre-selection state.
            var temporarySessionId = this.temporarySessionManager.Value.GetFirstActiveSession(this.friendlyTemporarySessionOwners);
            // With no temporary session there is nothing to compare against, so the flag stays
            // false and the plain accept message is shown.
            if (!string.IsNullOrEmpty(temporarySessionId))
            {
                var originalSelectedInstruments = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(temporarySessionId);
                var selectedInstruments = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(this.fittingSupport.Value.SessionId);

                // Only sides present in both snapshots are compared; a side added or removed by
                // the new selection cannot by itself raise the firmware warning.
                foreach (var side in originalSelectedInstruments.StrictSides().Where(side => selectedInstruments.HasSide(side)))
                {
                    var originalHi = originalSelectedInstruments.Value(side);
                    // The |= keeps the flag true once any side needs it, so with two sides one
                    // upgrade is enough to switch the message. The family and style test runs
                    // first and short-circuits, so the update query is skipped when the
                    // instruments differ.
                    firmwareUpgradeRequired |= IsSameFamilyAndStyle(originalHi, selectedInstruments.Value(side)) &&
                                               this.instrumentSelectionSupport.Value.InstrumentWillBeUpdated(this.fittingSupport.Value.SessionId, originalHi, side);
                }
            }
            else
            {
                this.Log().Error("{0}: Can not find the tmp session id", nameof(this.Initialize));
            }

            // Must run after the firmware check, because the first message line depends on its
            // result.
            this.UpdateMessages();
        }

        /// <summary>
        /// Create the cancel command and the OK command.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();
            Commands.Add(new UICommand(this.ExecuteCancel) { Id = "Cancel", LabelKey = "String.Common.Command.Cancel.Label" });
            Commands.Add(new UICommand(this.ExecuteOk) { Id = "Ok", LabelKey = "String.Common.Command.Ok.Label", IsPreferred = true });

            // Yes and No exist only when FF4 is disabled; their actions are empty because their
            // effect comes from the confirmation mapping.
            if (!IsFeatureEnabled(FeatureName.FeatureF4))
            {
                var yes = new UICommand(() => { }) { Id = "Yes", LabelKey = "String.AcceptNewSelection.Command.Yes.Label" };
                Commands.Add(yes);

                var no = new UICommand(() => { }) { Id = "No", LabelKey = "String.AcceptNewSelection.Command.No.Label" };
                Commands.Add(no);
            }
        }

        /// <summary>
        /// Initialize the confirmation commands.
        /// </summary>
        /// <param name="actionsMapping">The actions mapping dictionary</param>
        /// <param name="canExecutes">An optional dictionary mapping Dependency commands and their respective execute action as a Func. Should be null if there are no additional commands.</param>
        /// <param name="primaryCommandId">Optional command identifier for the primary command</param>
        protected override void InitializeConfirmationCommands(IDictionary<string, Action> actionsMapping, IDictionary<string, Func<bool>> canExecutes = null, string primaryCommandId = null)
        {
            // With FF4 disabled the dismiss command is mapped as well, matching the Yes and No
            // commands added only in that mode.
            var mapDismissCommand = !this.IsFeatureEnabled(FeatureName.FeatureF4);
            MapCommandsWithUserDefinedActionsInternal(actionsMapping, false, mapDismissCommand, null, primaryCommandId);
            if (!IsFeatureEnabled(FeatureName.FeatureF4))
            {
                // Single throws if "Yes" is missing, so this relies on AddCommands having added it
                // under the same feature state.
                var yesCommand = this.Commands.Single(c => c.Id == "Yes");
                yesCommand.IsChecked = true;
                // Yes starts checked and executed so the dialog opens with that choice already
                // made; its action is empty, so executing it changes nothing else.
                yesCommand.Execute(null);
            }
        }

        private void ExecuteOk()
        {
            this.DialogResult = true;
        }

        private void ExecuteCancel()
        {
            this.DialogResult = false;
        }

        private static bool IsSameFamilyAndStyle(InstrumentKey originalHi, InstrumentKey selectedHi)
        {
            // A missing instrument id on either side counts as a mismatch, so no firmware update
            // is reported for it.
            if (originalHi.InstrumentId == null || selectedHi.InstrumentId == null)
            {
                return false;
            }

            // Instruments match only when both product model and style are equal; any difference
            // returns false.
            if (originalHi.InstrumentId.ProductModel() != selectedHi.InstrumentId.ProductModel())
            {
                return false;
            }

            if (originalHi.InstrumentId.Style() != selectedHi.InstrumentId.Style())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handle the language change event and update our UI data items appropriately.
        /// </summary>
        [LanguageChangeAware]
        private void UpdateMessages()
        {
            // The firmware message replaces the overridable MessageLine1Key text, so a derived
            // class's line 1 is not shown when an upgrade is required.
            if (this.firmwareUpgradeRequired)
            {
                this.NewSelectionMessageLine1 = this.stringResolver.Value.GetString("String.AcceptNewSelection.Message.NewFirmwareNeeded.Line1");
            }
            else
            {
                this.NewSelectionMessageLine1 = this.stringResolver.Value.GetString(this.MessageLine1Key);
            }

            this.NewSelectionMessageLine2 = this.stringResolver.Value.GetString("String.AcceptNewSelection.Message.Line2");

            // With FF4 enabled both lines are also joined with one space, so "A" and "B" give "A
            // B"; with FF4 off the single line keeps its earlier value.
            if (IsFeatureEnabled(FeatureName.FeatureF4))
            {
                this.NewSelectionMessageSingleLine = this.NewSelectionMessageLine1 + " " + this.NewSelectionMessageLine2;
            }
        }
    }
}

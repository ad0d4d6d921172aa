using System;
using System.Globalization;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.Bimodal
{
    /// <summary>
    /// Base class for discrete bimodal UI elements.
    /// </summary>
    public abstract class BimodalDiscreteData : BimodalData
    {
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<ISessionManager> sessionManager;

        protected BimodalDiscreteData(string trimmerName, StrictSide side, Lazy<IConfirmationService> confirmationService, Lazy<ISessionManager> sessionManager,
            Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager,
                Lazy<IProgramManager> programManager, Lazy<ISideCouplingManager> sideCouplingManager, Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<ISortingService> sortingService, Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper)
            : base(trimmerName, side, trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, frequencyLoweringTrimmerHelper)
        {
            this.confirmationService = confirmationService;
            this.sessionManager = sessionManager;
            // Command Ids are derived from the item Id, for example "OverallLoudness.Increase".
            IncreaseCommand = new UICommand(ExecuteIncrease, CanExecuteIncrease) { Id = Id + ".Increase" };
            DecreaseCommand = new UICommand(ExecuteDecrease, CanExecuteDecrease) { Id = Id + ".Decrease" };
            CommitValueCommand = new UICommand<double>(ExecuteCommitValue) { Id = Id + ".CommitValue" };
        }

        /// <summary>
        /// Gets the increase command.
        /// </summary>
        public UICommand IncreaseCommand
        {
            get { return GetBackingValue<UICommand>(); }
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets the decrease command.
        /// </summary>
        public UICommand DecreaseCommand
        {
            get { return GetBackingValue<UICommand>(); }
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets the commit value command.
        /// </summary>
        public UICommand CommitValueCommand
        {
            get { return GetBackingValue<UICommand>(); }
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets or sets the index of the selected value.
        /// </summary>
        public int Value
        {
            get { return GetBackingValue<int>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Read the data from dsp side
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Value = Items.IndexOf(SelectedItem);
        }

        /// <summary>
        /// Modifies the trimmer with the specified name with the specified value.
        /// </summary>
        /// <param name="trimmerPath">The trimmer path.</param>
        /// <param name="newValue">The new value.</param>
        protected override void ModifyTrimmer(string trimmerPath, string newValue)
        {
            // Bimodal Module can be eliminated if Bimodal parameters let at default values. So, if I change another parameter at start, a warning message will pop up.

            var fittingSession = FittingSupport.Value.SessionId;

            // An empty bimodal data set in the session is treated as the state before any bimodal
            // change has been made.
            bool isDuringInitialize = BimodalTrimmerHelper.IsBimodalDataEmpty(fittingSession, sessionManager.Value);

            // The confirmation appears only when the data is still empty and the current value
            // differs from its default; every other change is applied directly.
            if (isDuringInitialize && BimodalTrimmerHelper.IsCurrentValueNotDefault(fittingSession, TrimmerManager.Value, trimmerPath, CurrentValue))
            {
                // The write is deferred to the confirmation callback. Initialize runs straight
                // away and re-reads the stored value, so the control snaps back to the unchanged
                // setting until the change is confirmed.
                BimodalTrimmerHelper.OpenConfirmation(confirmationService.Value, () => base.ModifyTrimmer(trimmerPath, newValue));
                Initialize();
                return;
            }

            base.ModifyTrimmer(trimmerPath, newValue);
        }

        /// <summary>
        /// Refreshes the commands in the case of a refreshed group is shown in the UI
        /// </summary>
        protected override void RefreshCommands()
        {
            var commands = new[] { IncreaseCommand, DecreaseCommand };
            commands.ForEach(command => command.Refresh());
        }

        /// <summary>
        /// Title string for undo redo purpose.
        /// </summary>
        /// <param name="data">The change data.</param>
        /// <returns>The array of string of undo redo title string.</returns>
        protected override string[] GetUndoRedoParameterKeys(TrimmerBasedHierarchicalUIData.ChangeData data)
        {
            string trimmerKey = "String.Shell.TaskPane.Task.Bimodal.Label";
            string trimmerNameKey = "String.Bimodal." + TrimmerName;
            return new[] { trimmerKey, trimmerNameKey };
        }

        /// <summary>
        /// Called when the trimmer changed.
        /// </summary>
        /// <param name="eventData">The event data.</param>
        protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            base.OnTrimmerChanged(eventData);

            bool isCurrentSessionId = eventData.FittingSessionId == FittingSupport.Value.SessionId;

            if (!isCurrentSessionId)
            {
                return;
            }

            // Unlike the base class, this check passes the item Id where the base passes the
            // program name.
            bool isTrimmerPathRelatedToFrequencyCutoffActiveOnValue = BimodalTrimmerHelper.ContainsFrequencyCutoffActiveTrimmer(eventData.TrimmerPath, Side.ToString(), Id);

            if (!isTrimmerPathRelatedToFrequencyCutoffActiveOnValue)
            {
                return;
            }

            var commands = new[] { IncreaseCommand, DecreaseCommand };
            commands.ForEach(command => command.Refresh());
            // Value stays an index into Items, and it is -1 when SelectedItem is not in the list.
            Value = Items.IndexOf(SelectedItem);
        }

        /// <summary>
        /// Gets the coupling type to use when this data item is coupled.
        /// </summary>
        protected override Coupling CouplingType
        {
            // With absolute coupling the other side receives the same value rather than an offset.
            get { return Coupling.Absolute; }
        }

        /// <summary>
        /// The excution of increase step.
        /// </summary>
        /// <returns>True if the UI have to increase, otherwise not.</returns>
        private bool CanExecuteIncrease()
        {
            // Increase is allowed only below the last item, and only when the target item's own
            // command allows it; a disabled step is never skipped over.
            bool isCommandEnabled = IsEnabled && Items.IndexOf(SelectedItem) < Items.Count - 1;

            int newIndex = Items.IndexOf(SelectedItem) + 1;

            if (newIndex < Items.Count)
            {
                isCommandEnabled &= CanExecuteCommand(newIndex);
            }

            return isCommandEnabled;
        }

        /// <summary>
        /// The excution of decrease step.
        /// </summary>
        /// <returns>True if the UI have to decrease, otherwise not.</returns>
        private bool CanExecuteDecrease()
        {
            // Decrease is allowed only above index 0. When nothing is selected the index is -1, so
            // this is false.
            bool isCommandEnabled = IsEnabled && Items.IndexOf(SelectedItem) > 0;

            int newIndex = Items.IndexOf(SelectedItem) - 1;

            if (newIndex >= 0)
            {
                isCommandEnabled &= CanExecuteCommand(newIndex);
            }

            return isCommandEnabled;
        }

        /// <summary>
        /// Execute Increase command.
        /// </summary>
        private void ExecuteIncrease()
        {
            int newIndex = Items.IndexOf(SelectedItem) + 1;
            if (Items.Count > newIndex)
            {
                ExecuteCommand(newIndex);
            }
        }

        /// <summary>
        /// Execute Decrease command.
        /// </summary>
        private void ExecuteDecrease()
        {
            int newIndex = Items.IndexOf(SelectedItem) - 1;
            if (newIndex >= 0)
            {
                ExecuteCommand(newIndex);
            }
        }

        /// <summary>
        /// Execute the commit value command.
        /// </summary>
        /// <param name="parameter">The index of the value to commit.</param>
        private void ExecuteCommitValue(double parameter)
        {
            // Convert.ToInt32 rounds the slider value to the nearest integer, so 2.5 becomes 2 and
            // 3.5 becomes 4. The index is not range-checked before it is used on Items.
            var newIndex = Convert.ToInt32(parameter, CultureInfo.InvariantCulture);
            ExecuteCommand(newIndex);
        }

        /// <summary>
        /// This function checks whether a command can be executed.
        /// </summary>
        /// <param name="newIndex">The new index.</param>
        /// <returns>true if the command can be executed, otherwise false.</returns>
        private bool CanExecuteCommand(int newIndex)
        {
            // Each item in Items is expected to be a UICommand that selects its value when
            // executed.
            return Items[newIndex].As<UICommand>().CanExecute(null);
        }

        /// <summary>
        /// Executes the commande..
        /// </summary>
        /// <param name="newIndex">The new index.</param>
        private void ExecuteCommand(int newIndex)
        {
            Items[newIndex].As<UICommand>().Execute(null);
        }
    }
}

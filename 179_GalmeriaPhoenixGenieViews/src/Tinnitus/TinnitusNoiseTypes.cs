/*
 * Builds a selectable list of tinnitus noise types from the NoiseType trimmer and drives a
 * play/pause command that mirrors the session's tinnitus mute state. The list keeps only the
 * trimmer's possible values that the subclass supports; each gets a command, the list is sorted,
 * and the item matching the trimmer's current value is selected. Picking an item may first flip
 * the mute state, then writes the new value through the trimmer manager after recording an undo
 * action. The last known noise type is cached in currentTrimmerValue, which InitializeCommands and
 * ModifyNoiseType set. Mute, connected-side and trimmer events refresh the play button's graphic
 * and checked state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.Tinnitus
{
    /// <summary>
    /// Represents the view model for Tinnitus noise types.
    /// </summary>
    public abstract class TinnitusNoiseTypes : TrimmerBasedHierarchicalUIData
    {
        /// <summary>
        /// Consulted by the play command's can-execute check, by ModifyNoiseType and by the graphic
        /// update; if no side is connected, the button never shows the playing state.
        /// </summary>
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;

        private readonly IViewModelSupport viewModelSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// Last noise type known to this view model. It is set on initialization and after each
        /// change made here, and it decides whether a click on an item toggles playback or changes
        /// the type.
        /// </summary>
        private string currentTrimmerValue;

        /// <summary>
        /// Filters the trimmer's possible values; any value not in this set gets no command.
        /// </summary>
        protected abstract IEnumerable<string> SupportedNoiseTypes { get; }

        public UICommand PlayNoiseCommand { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TinnitusNoiseTypes"/> class.
        /// </summary>
        protected TinnitusNoiseTypes(
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ITinnitusManager> tinnitusManager,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<ISortingService> sortingService,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            IViewModelSupport viewModelSupport)
            : base(
                   trimmerManager,
                   undoRedoManager,
                   programManager,
                   sideCouplingManager,
                   viewModelSupport.EventAggregator,
                   fittingSupport,
                   selectionSupport,
                   sortingService)
        {
            this.connectedSidesInfo = connectedSidesInfo;
            this.viewModelSupport = viewModelSupport;
            this.selectionSupport = selectionSupport;

            this.TinnitusManager = tinnitusManager;

            this.LabelKey = "String.Tinnitus.NoiseType.Label";

            // The command can run only when at least one side is connected and an item is
            // selected. Running it simply inverts the mute state.
            this.PlayNoiseCommand = new UICommand(
                this.ToggleMuteTinnitus,
                () => this.connectedSidesInfo.IsAnySideConnected() && this.SelectedItem != null)
            {
                Id = "Tinnitus.PlayNoise",
            };
        }

        public override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            this.SubscribeToEvent<TinnitusMuteStatusChangedEvent>(this.OnTinnitusMuteStateChanged);
            this.SubscribeToEvent<ConnectedSidesChangedEvent>(this.OnConnectedSidesChanged);
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            this.UnsubscribeFromEvent<TinnitusMuteStatusChangedEvent>(this.OnTinnitusMuteStateChanged);
            this.UnsubscribeFromEvent<ConnectedSidesChangedEvent>(this.OnConnectedSidesChanged);
        }

        protected Lazy<ITinnitusManager> TinnitusManager { get; }

        public override string Path => TrimmerPath.CreateBinaural(SystemPart.Unknown, ProgramSlot.Program1, "Tinnitus", "NoiseType");

        protected override SideCouplingContext SideCouplingContext => SideCouplingContext.Unit;

        protected override string UnitName => "Tinnitus";

        protected override string TrimmerName => "NoiseType";

        protected override string UndoRedoFormatKey => "String.UndoRedo.Tinnitus.NoiseType.Format(NoiseType)";

        protected override string GetValueLabelKey(string value)
        {
            // For a value v the key is String.Tinnitus.NoiseType.v.Label.
            return $"String.Tinnitus.{this.TrimmerName}.{value}.Label";
        }

        protected override string GetValueDescriptionKey(string value)
        {
            string labelKey = $"String.Tinnitus.{this.TrimmerName}.{value}.Description";

            // A description key is only handed out if the resolver can find a string for it, so
            // items without a description get null instead of an unresolvable key.
            if (!this.viewModelSupport.StringResolver.Value.TryGetString(labelKey, null, out string _))
            {
                return null;
            }

            return labelKey;
        }

        protected override string GetId(string value)
        {
            // Ids take the form NoiseType.v; selection and the play-state check compare ids in
            // this form against the trimmer value.
            return this.TrimmerName + "." + value;
        }

        protected override void InitializeCommands(Trimmer trimmer)
        {
            List<UIDataItem> items = new List<UIDataItem>();
            // With a null trimmer, nothing happens: the existing items, selection and button state
            // stay as they were.
            if (trimmer != null)
            {
                this.LoadValueDescriptions(trimmer);

                // Keeps the trimmer's own order and drops unsupported values; sorting happens
                // afterwards.
                string[] noiseTypes = trimmer.PossibleValues
                                             .Where(c => this.SupportedNoiseTypes.Contains(c))
                                             .ToArray();
                foreach (string noiseType in noiseTypes)
                {
                    string id = this.GetId(noiseType);
                    UICommand commandItem = this.CreateCommand(noiseType, id);
                    items.Add(commandItem);
                }

                // Sorted by Id and Label through the sorting service, so the final order need not
                // match the trimmer's order.
                IEnumerable<UIDataItem> sortedItems = this.SortingService.Value.Sort(this.SortingContext, items, d => d.Id, d => d.Label);

                // Update UI.
                this.Items.Reset(sortedItems);
                // Stays null if the trimmer's current value is not a supported type, which then
                // also keeps the play button in its non-playing state.
                this.SelectedItem = this.Items.FirstOrDefault(c => c.Id == this.GetId(trimmer.Value));

                this.currentTrimmerValue = trimmer.Value;
                // The cached value has to be set before this call, because the graphic update
                // compares the selection against it.
                bool isTinnitusMuted = this.TinnitusManager.Value.IsTinnitusMuted(this.FittingSupport.Value.SessionId);
                this.UpdateCommandsGraphicKeys(isTinnitusMuted, this.currentTrimmerValue);
            }
        }

        protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            base.OnTrimmerChanged(eventData);

            // Reads the mute state for the event's session but keeps the cached noise type rather
            // than the value carried by the event.
            bool muted = this.TinnitusManager.Value.IsTinnitusMuted(eventData.FittingSessionId);
            this.UpdateCommandsGraphicKeys(muted, this.currentTrimmerValue);
        }

        private UICommand CreateCommand(string value, string id)
        {
            // Each command captures its own value, so a click always applies that item's noise
            // type.
            return new UICommand(() => this.ModifyNoiseType(value))
            {
                Id = id,
                LabelKey = this.GetValueLabelKey(value),
                DescriptionKey = this.GetValueDescriptionKey(value),
            };
        }

        private void ModifyNoiseType(string value)
        {
            string sessionId = this.FittingSupport.Value.SessionId;
            bool tinnitusMuted = this.TinnitusManager.Value.IsTinnitusMuted(sessionId);
            // Passed below as the new muted state, which is always the inverse of the current one.
            bool playNoise = !tinnitusMuted;

            // We have to update 'play' state also in case the 'Play' button was clicked with the noise type that is being already played.
            // The 'Play' button should work in both cases (state change and just noise type change), when noise type is rendered on some side.
            // The order of operation is: 1) tinnitus unmuting; 2) noise type changing.
            if (this.connectedSidesInfo.IsAnySideConnected() && (value == this.currentTrimmerValue || tinnitusMuted))
            {
                this.TinnitusManager.Value.SetTinnitusMutedState(sessionId, playNoise);
                this.UpdateCommandsGraphicKeys(playNoise, this.currentTrimmerValue);
            }

            // Clicking the item that is already applied writes nothing and creates no undo entry.
            if (value != this.currentTrimmerValue)
            {
                Trimmer trimmer = new Trimmer
                {
                    Path = this.Path,
                    Value = value,
                };

                // Without a fixed side, the undo entry names every available side; otherwise it
                // names only this one.
                StrictSide[] sides = this.Side == null ? this.selectionSupport.Value.AvailableSides.ToArray() : new[] { this.Side.Value };
                string selectedItemLabelKey = this.GetValueLabelKey(value);
                var actionName = UndoRedoActionHelper.GetUndoRedoActionName(null, this.UndoRedoFormatKey, sides, new string[] { selectedItemLabelKey });
                // The undo action is opened before the trimmer is modified so the change is
                // recorded under it.
                this.UndoRedoManager.Value.CreateUndoAction(sessionId, actionName);

                this.TrimmerManager.Value.ModifyTrimmer(sessionId, new[] { trimmer });

                // Updated only after the write call returns, so a thrown exception leaves the old
                // cached value.
                this.currentTrimmerValue = value;
            }
        }

        private void ToggleMuteTinnitus()
        {
            bool tinnitusMuted = this.TinnitusManager.Value.IsTinnitusMuted(this.FittingSupport.Value.SessionId);
            this.TinnitusManager.Value.SetTinnitusMutedState(this.FittingSupport.Value.SessionId, !tinnitusMuted);
        }

        private void UpdateCommandsGraphicKeys(bool isTinnitusMuted, string trimmerValue)
        {
            // Check if it's tinnitus playing state on any of connected sides and the selected noise type is connected.
            bool playNoise = !isTinnitusMuted && this.SelectedItem?.Id == this.GetId(trimmerValue) && this.connectedSidesInfo.IsAnySideConnected();
            // The toggle only picks which set of graphic keys is used; the checked state below is
            // the same either way.
            if (this.viewModelSupport.FeatureToggles.Value.IsEnabled(FeatureName.Ui_General_MVU_Latest))
            {
                this.PlayNoiseCommand.GraphicKey = playNoise ? "AudioPlayer.Pause" : "AudioPlayer.Play";
            }
            else
            {
                this.PlayNoiseCommand.GraphicKey = playNoise ? "Private.Path.PauseTinnitus" : "Private.Path.PlayTinnitus";
            }

            this.PlayNoiseCommand.IsChecked = playNoise;
        }

        private void OnTinnitusMuteStateChanged(TinnitusMuteStatusChangedEvent e)
        {
            // Events for other fitting sessions are ignored.
            if (this.FittingSupport.Value.SessionId == e.FittingSessionId)
            {
                this.UpdateCommandsGraphicKeys(e.Muted, this.currentTrimmerValue);
            }
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // Connection changes are not filtered by session; the current session's mute state is
            // re-read every time.
            bool muted = this.TinnitusManager.Value.IsTinnitusMuted(this.FittingSupport.Value.SessionId);
            this.UpdateCommandsGraphicKeys(muted, this.currentTrimmerValue);
        }
    }
}

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    using System;

    using Galmeria.Phoenix.Composition;
    using Support = Galmeria.Phoenix.CommonUI.Support;

    /// <summary>
    /// The tap call control commands.
    /// </summary>
    [Export(new[] { typeof(TapCallControlCommands) }, IsSingleton = false)]
    public class TapCallControlCommands : PushButtonsCommands
    {
        /// <summary>
        /// The can modify call control.
        /// </summary>
        private readonly ObservableSideable<bool> canModifyCallControl;

        /// <summary>
        /// The has tap control.
        /// </summary>
        private readonly ObservableSideable<bool> hasTapControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="TapCallControlCommands"/> class.
        /// </summary>
        /// <param name="provideFittingSession">
        /// The provide fitting session.
        /// </param>
        /// <param name="selectionSupport">
        /// The selection support.
        /// </param>
        /// <param name="stringResolver">
        /// The string resolver.
        /// </param>
        /// <param name="trimmerManager">
        /// The trimmer manager.
        /// </param>
        /// <param name="undoRedoManager">
        /// The undo redo manager.
        /// </param>
        /// <param name="localControlsSupport">
        /// The local controls support.
        /// </param>
        [ImportingConstructor]
        public TapCallControlCommands(
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<Support.ISelectionSupport> selectionSupport,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<BusinessLogic.TrimmerManager.ITrimmerManager> trimmerManager,
            Lazy<BusinessLogic.UndoRedoManager.IUndoRedoManager> undoRedoManager,
            Lazy<Support.LocalControls.ILocalControlsSupport> localControlsSupport)
            : base(
                provideFittingSession,
                selectionSupport,
                stringResolver,
                trimmerManager,
                undoRedoManager, localControlsSupport)
        {
            // Sets the behavior before Initialize runs, because CreateSideCommand builds the label
            // key from it and the base class may read it too.
            this.Behavior = Support.LocalControls.LocalControlBehavior.TapAnswerCall;
            this.canModifyCallControl = new ObservableSideable<bool>();
            this.hasTapControl = new ObservableSideable<bool>();
        }

        /// <summary>
        /// Gets a value indicating whether is binaural coordination available.
        /// </summary>
        public override bool IsBinauralCoordinationAvailable => false;

        /// <summary>
        /// Gets a value indicating whether needs binaural coordination header.
        /// </summary>
        public override bool NeedsBinauralCoordinationHeader => false;

        /// <summary>
        /// The initialize.
        /// </summary>
        public override void Initialize()
        {
            // Base initialization comes first so that LocalControlsSupport, ProvideFittingSession
            // and AdditionalInfo are ready before the side commands use them.
            base.Initialize();

            this.Left = this.CreateSideCommand(StrictSide.Left);
            this.Right = this.CreateSideCommand(StrictSide.Right);

            // This screen never has binaural coordination: the command does nothing, can never
            // execute and is never shown, because IsBinauralCoordinationAvailable is always false
            // here.
            this.Synchronize = new UICommand(
                () => { }, 
                () => false, 
                () => this.IsBinauralCoordinationAvailable) { Id = "PushButtons.BinauralCallControl", IsChecked = false };
        }

        /// <summary>
        /// The update.
        /// </summary>
        /// <param name="trimmers">
        /// The trimmers.
        /// </param>
        public override void Update(BusinessLogic.TrimmerManager.Trimmer[] trimmers)
        {
            // The side flags must be set before the commands refresh, or the view would show the
            // previous state.
            base.Update(trimmers);
            this.UpdateSide(StrictSide.Left, trimmers);
            this.UpdateSide(StrictSide.Right, trimmers);
            // Refreshing afterwards re-evaluates the can-execute and availability delegates
            // against the flags just updated.
            this.Left.Refresh();
            this.Right.Refresh();
            this.Synchronize.Refresh();
        }

        /// <summary>
        /// The create side command.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <returns>
        /// The <see cref="IUICommand"/>.
        /// </returns>
        protected virtual IUICommand CreateSideCommand(StrictSide side)
        {
            var command = new UICommand(
                () => this.ExecuteTrimmer(side),
                () => this.CanExecuteTrimmer(side),
                () => this.IsAvailable(side))
                              {
                                  LabelKey = DefaultCommandLabelPrefix + Behavior,

                                  Id = "PushButtons.CallControl." + side
                              };
            // The tap-to-answer note is decided only once, when the command is created, and it is
            // not re-evaluated on Update.
            if (this.LocalControlsSupport.Value.HasTapCallControlAvailable(this.ProvideFittingSession.Value.SessionId, side))
            {
                this.AdditionalInfo[side] = new UIDataItem { DescriptionKey = "String.PushButtons.Control.Command.Info.TapAnswerCall" };
            }

            return command;
        }

        /// <summary>
        /// The is available.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        protected virtual bool IsAvailable(StrictSide side)
        {
            // Both conditions must hold: an instrument on that side, and a tap trimmer found in
            // the last Update.
            return this.HasInstrument[side] && this.hasTapControl[side];
        }

        /// <summary>
        /// The can execute trimmer.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        protected bool CanExecuteTrimmer(StrictSide side)
        {
            return this.canModifyCallControl[side];
        }
        
        /// <summary>
        /// The execute trimmer.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        protected void ExecuteTrimmer(StrictSide side)
        {
            // The new checked state is written to the side trimmer in the EndUserSettings group;
            // the name and group must match the ones UpdateSide reads.
            this.ModifyTrimmer("TapCallControlOnOff", this.IsChecked(side), "EndUserSettings", side);
        }
        
        /// <summary>
        /// The update side.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <param name="trimmers">
        /// The trimmers.
        /// </param>
        private void UpdateSide(StrictSide side, System.Collections.Generic.IEnumerable<BusinessLogic.TrimmerManager.Trimmer> trimmers)
        {
            // Returns null when this side has no tap trimmer, which marks the control as
            // unavailable.
            var trimmer = Application.BusinessTierFacade.PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, "TapCallControlOnOff", "EndUserSettings");

            if (trimmer != null)
            {
                var isChecked = Application.BusinessTierFacade.PushButtonTrimmerHelper.ExtractTrimmerValue(trimmer);
                this[side].IsChecked = isChecked;
                // A read-only trimmer still shows its value but makes the command non-executable.
                this.canModifyCallControl[side] = !trimmer.IsReadOnly;
                this.hasTapControl[side] = true;
            }
            else
            {
                // canModifyCallControl keeps its previous value here, but it has no effect because
                // IsAvailable is false for this side.
                this.hasTapControl[side] = false;
            }
        }

        /// <summary>
        /// The tap call control commands factory.
        /// </summary>
        [ImportingFactory]
        public delegate TapCallControlCommands Factory();
    }
}

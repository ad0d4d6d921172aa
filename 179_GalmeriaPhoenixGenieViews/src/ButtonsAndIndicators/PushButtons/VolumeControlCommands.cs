namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    using System;
    using System.Linq;

    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.Composition;
    using Support = Galmeria.Phoenix.CommonUI.Support;

    /// <summary>
    /// The volume control commands.
    /// </summary>
    [Export(new[] { typeof(VolumeControlCommands) }, IsSingleton = false)]
    public class VolumeControlCommands : PushButtonsCommands
    {
        /// <summary>
        /// The can modify binaural volume control.
        /// </summary>
        private bool canModifyBinauralVolumeControl;

        /// <summary>
        /// The can modify volume control.
        /// </summary>
        private readonly ObservableSideable<bool> canModifyVolumeControl;

        /// <summary>
        /// The additional info.
        /// </summary>
        private UIDataItem additionalInfo;

        /// <summary>
        /// The is any program with mic vc.
        /// </summary>
        private bool isAnyProgramWithMicVc;

        /// <summary>
        /// Gets the tinnitus support.
        /// </summary>
        protected Lazy<Support.Tinnitus.ITinnitusSupport> TinnitusSupport { get; }

        /// <summary>
        /// Gets the program info provider.
        /// </summary>
        protected Lazy<Support.IProgramInfoProvider> ProgramInfoProvider { get; }

        /// <summary>
        /// Gets the trimmer name.
        /// </summary>
        protected virtual string TrimmerName => "VolumeControlOnOff";

        /// <summary>
        /// Gets the binaural trimmer name.
        /// </summary>
        protected virtual string BinauralTrimmerName => "BinauralVolumeControlOnOff";

        /// <summary>
        /// Gets the control direction trimmer name.
        /// </summary>
        protected virtual string ControlDirectionTrimmerName => "ControlDirectionOnOff";

        /// <summary>
        /// Gets the command id prefix.
        /// </summary>
        protected virtual string CommandIdPrefix => "PushButtons.VolumeControl.";

        /// <summary>
        /// Gets the synchronize id.
        /// </summary>
        protected virtual string SynchronizeId => "PushButtons.BinauralVolumeControl";

        /// <summary>
        /// Gets the synchronize label key.
        /// </summary>
        protected virtual string SynchronizeLabelKey => "String.PushButtons.BinauralCoordination";

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeControlCommands"/> class.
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
        /// <param name="tinnitusSupport">
        /// The tinnitus support.
        /// </param>
        /// <param name="programInfoProvider">
        /// The program info provider.
        /// </param>
        [ImportingConstructor]
        public VolumeControlCommands(
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<Support.ISelectionSupport> selectionSupport,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<BusinessLogic.TrimmerManager.ITrimmerManager> trimmerManager,
            Lazy<BusinessLogic.UndoRedoManager.IUndoRedoManager> undoRedoManager,
            Lazy<Support.LocalControls.ILocalControlsSupport> localControlsSupport,
            Lazy<Support.Tinnitus.ITinnitusSupport> tinnitusSupport,
            Lazy<Support.IProgramInfoProvider> programInfoProvider)
            : base(
                provideFittingSession,
                selectionSupport,
                stringResolver,
                trimmerManager,
                undoRedoManager, localControlsSupport)
        {
            // Both are kept as Lazy and only resolved during Update and header formatting.
            this.TinnitusSupport = tinnitusSupport;
            this.ProgramInfoProvider = programInfoProvider;
            this.Behavior = Support.LocalControls.LocalControlBehavior.VolumeControl;
            this.canModifyVolumeControl = new ObservableSideable<bool>();
        }

        /// <summary>
        /// The initialize.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            this.Left = this.CreateSideCommand(StrictSide.Left);
            this.Right = this.CreateSideCommand(StrictSide.Right);
            // A single info item is shared by both sides and is only assigned when
            // UpdateAdditionalInfo finds the tinnitus limit applies.
            this.additionalInfo = new UIDataItem { DescriptionKey = "String.PushButtons.Control.AdditionalInfo.Description.VolumeControl" };

            this.Synchronize = new UICommand(this.ExecuteBinauralVc, this.CanExecuteBinauralVc, () => this.IsBinauralCoordinationAvailable) { Id = this.SynchronizeId, LabelKey = this.SynchronizeLabelKey };
        }

        // Starts true so coordination can show before the first Update; after that it follows the
        // binaural trimmer's availability.
        private bool isBinauralVolumeAvailable = true;

        /// <summary>
        /// The update.
        /// </summary>
        /// <param name="trimmers">
        /// The trimmers.
        /// </param>
        public override void Update(Trimmer[] trimmers)
        {
            base.Update(trimmers);
            var sessionId = this.ProvideFittingSession.Value.SessionId;
            // Volume control is executable unless tinnitus is supported and no program has
            // microphone volume control. For example, if tinnitus is supported with zero such
            // programs, both side commands are disabled.
            this.isAnyProgramWithMicVc = !this.TinnitusSupport.Value.IsTinnitusSupported(sessionId)
                                       || this.TinnitusSupport.Value.MicrophoneVolumeControlPrograms(sessionId).Any();
            // Sides are updated before the binaural part, because UpdateSide reads the checked
            // states just set and the graphic keys depend on the trimmers.
            this.UpdateSides(trimmers);
            this.UpdateBinauralVolumeControl(trimmers);

            // The headers are computed properties, so the view must be told explicitly to read
            // them again.
            this.RaisePropertyChanged(nameof(this.LeftHeader));
            this.RaisePropertyChanged(nameof(this.RightHeader));
        }

        /// <summary>
        /// Gets a value indicating whether is binaural coordination available.
        /// </summary>
        public override bool IsBinauralCoordinationAvailable
            => this.BinauralCompatibleInstruments && this.isBinauralVolumeAvailable;

        /// <summary>
        /// Gets the left header.
        /// </summary>
        public override string LeftHeader => this.GetFormattedHeader(StrictSide.Left);

        /// <summary>
        /// Gets the right header.
        /// </summary>
        public override string RightHeader => this.GetFormattedHeader(StrictSide.Right);

        /// <summary>
        /// The create side command.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <returns>
        /// The <see cref="IUICommand"/>.
        /// </returns>
        protected IUICommand CreateSideCommand(StrictSide side)
        {
            return
                new UICommand(
                    () => this.ExecuteVolumeControl(side), 
                    () => this.CanExecuteVolumeControl(side), 
                    () => this.IsVolumeControlAvailable(side)) { Id = this.CommandIdPrefix + side };
        }

        /// <summary>
        /// The update additional info.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        protected virtual void UpdateAdditionalInfo(StrictSide side)
        {
            // The note appears only when volume control is shown but blocked while tinnitus is on
            // with volume control active for that side on a wireless instrument; in every other
            // case it is cleared.
            if (this.SelectionSupport.Value.HasInstrument(side)
                && InstrumentFeatures.HasWirelessRF(this.SelectionSupport.Value.Instruments[side])
                && this.IsVolumeControlAvailable(side)
                && !this.CanExecuteVolumeControl(side)
                && this.TinnitusSupport.Value.IsTinnitusOn(this.ProvideFittingSession.Value.SessionId)
                && this.TinnitusSupport.Value.GetVolumeControlStatus(this.ProvideFittingSession.Value.SessionId).Value(side))
            {
                this.AdditionalInfo[side] = this.additionalInfo;
            }
            else
            {
                this.AdditionalInfo[side] = null;
            }
        }

        /// <summary>
        /// The get graphic key.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <param name="trimmers">
        /// The trimmers.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        protected virtual string GetGraphicKey(StrictSide side, Trimmer[] trimmers)
        {
            // A control wheel gets no single-button graphic.
            if (this.LocalControlsSupport.Value.HasControlWheel(side))
            {
                return null;
            }

            // Both ears must have a single push button, because the direction graphic describes a
            // linked pair.
            if (this.LocalControlsSupport.Value.HasSinglePushButton(StrictSide.Left)
                && this.LocalControlsSupport.Value.HasSinglePushButton(StrictSide.Right)
                && this.LocalControlsSupport.Value.IsVolumeControlEnabled(side, trimmers)
                && PushButtonTrimmerHelper.GetPushButtonChangeDirection(trimmers, side, "ControlDirectionOnOff")
                != PushButtonChangeDirection.None)
            {
                // Down maps to the side-independent softer graphic; any other non-None direction
                // maps to the louder graphic for that side.
                return PushButtonTrimmerHelper.GetPushButtonChangeDirection(trimmers, side, "ControlDirectionOnOff")
                       != PushButtonChangeDirection.Down
                           ? $"SinglePushButtonVolume.Louder.{side}"
                           : "SinglePushButtonVolume.Softer";
            }

            return null;
        }

        /// <summary>
        /// The can modify volume control.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        protected bool CanModifyVolumeControl(StrictSide side)
        {
            return this.canModifyVolumeControl[side];
        }

        /// <summary>
        /// The can execute volume control.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        protected virtual bool CanExecuteVolumeControl(StrictSide side)
        {
            // A writable trimmer is not enough; at least one program must allow microphone volume
            // control.
            return this.CanModifyVolumeControl(side) && this.isAnyProgramWithMicVc;
        }

        /// <summary>
        /// The set resource delegates.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <param name="labelKey">
        /// The label key.
        /// </param>
        protected virtual void SetResourceDelegates(StrictSide side, string labelKey)
        {
            // The resolver delegate is replaced on every Update, so the label follows the latest
            // direction-specific key.
            this[side].SetResourceLabelDelegate(this.StringResolver.Value.GetStringResolver(labelKey));
            this[side].Refresh();
        }

        /// <summary>
        /// The is volume control available.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        protected virtual bool IsVolumeControlAvailable(StrictSide side)
        {
            return this.HasInstrument[side] && 
                (this.LocalControlsSupport.Value.HasAnyPushButton(side) || this.LocalControlsSupport.Value.HasControlWheel(side));
        }

        /// <summary>
        /// The get formatted header.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        protected virtual string GetFormattedHeader(StrictSide side)
        {
            // While tinnitus is on, the header lists the programs with microphone volume control
            // instead of using the plain behavior header.
            if (this.TinnitusSupport.Value.IsTinnitusOn(this.ProvideFittingSession.Value.SessionId))
            {
                var programs = this.TinnitusSupport.Value.MicrophoneVolumeControlPrograms(this.ProvideFittingSession.Value.SessionId).ToArray();
                return this.ProgramInfoProvider.Value.GetProgramsDisplayString(
                    programs, "String.PushButtons.Control.Header.VolumeControl", null);
            }

            return GetHeaderKey(this.Behavior, side).GetString();
        }

        /// <summary>
        /// The update sides.
        /// </summary>
        /// <param name="trimmers">
        /// The trimmers.
        /// </param>
        private void UpdateSides(Trimmer[] trimmers)
        {
            var sides = new[] { StrictSide.Left, StrictSide.Right };
            foreach (var side in sides)
            {
                // Sides without push buttons or a wheel keep their previous checked and modifiable
                // values.
                if (this.IsVolumeControlAvailable(side))
                {
                    var trimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, this.TrimmerName);
                    if (trimmer != null)
                    {
                        var isChecked = PushButtonTrimmerHelper.ExtractTrimmerValue(trimmer);
                        this[side].IsChecked = isChecked;
                        this.canModifyVolumeControl[side] = !trimmer.IsReadOnly;
                    }
                }
            }

            // This pass runs after the loop, because UpdateSide checks the checked state of both
            // sides.
            this.UpdateSide(StrictSide.Left, trimmers);
            this.UpdateSide(StrictSide.Right, trimmers);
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
        private void UpdateSide(StrictSide side, Trimmer[] trimmers)
        {
            var labelKey = DefaultCommandLabelPrefix + Behavior;

            // The label gets a direction suffix only with binaural volume on, both sides checked,
            // and a single push button without a wheel on this side. For example, it becomes
            // prefix + behavior + ".Start.Left".
            if (this.LocalControlsSupport.Value.IsBinauralLocalControlEnabled(this.BinauralTrimmerName, trimmers)
                && this.IsChecked(side)
                && this.IsChecked(side.Flip())
                && this.LocalControlsSupport.Value.HasSinglePushButton(side)
                && !this.LocalControlsSupport.Value.HasControlWheel(side))
            {
                var value = PushButtonTrimmerHelper.GetPushButtonChangeDirection(trimmers, side, this.ControlDirectionTrimmerName);
                if (value != PushButtonChangeDirection.None)
                {
                    labelKey += "." + value + "." + side;
                }
            }

            // Additional info must be set before the label refresh so that both reflect the same
            // state.
            this.UpdateAdditionalInfo(side);
            this.SetResourceDelegates(side, labelKey);
        }

        /// <summary>
        /// The update binaural volume control.
        /// </summary>
        /// <param name="trimmers">
        /// The trimmers.
        /// </param>
        private void UpdateBinauralVolumeControl(Trimmer[] trimmers)
        {
            var binauralTrimmer = PushButtonTrimmerHelper.TryGetBinauralTrimmer(trimmers, this.BinauralTrimmerName);
            // Availability is recalculated first, because IsBinauralCoordinationAvailable depends
            // on it.
            this.isBinauralVolumeAvailable = PushButtonTrimmerHelper.IsAvailable(binauralTrimmer);

            // When coordination is unavailable, the checked state and modifiable flag keep their
            // old values.
            if (this.IsBinauralCoordinationAvailable && binauralTrimmer != null)
            {
                this.Synchronize.IsChecked = PushButtonTrimmerHelper.ExtractTrimmerValue(binauralTrimmer);
                this.canModifyBinauralVolumeControl = !binauralTrimmer.IsReadOnly;
            }

            // Only sides present in AvailableSides get a graphic key, so a missing side keeps its
            // previous key.
            foreach (var side in this.AvailableSides)
            {
                var graphicKey = this.GetGraphicKey(side, trimmers);
                if (side == StrictSide.Left)
                {
                    this.LeftGraphicKey = graphicKey;
                }
                else
                {
                    this.RightGraphicKey = graphicKey;
                }
            }

            this.Synchronize.Refresh();
        }

        /// <summary>
        /// The can execute binaural vc.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool CanExecuteBinauralVc()
        {
            return this.canModifyBinauralVolumeControl;
        }

        /// <summary>
        /// The execute binaural vc.
        /// </summary>
        private void ExecuteBinauralVc()
        {
            // The binaural trimmer is written on every available side at once, so both ears stay
            // consistent.
            this.ModifyTrimmer(this.BinauralTrimmerName, this.Synchronize.IsChecked, null, this.AvailableSides.ToArray());
        }

        /// <summary>
        /// The execute volume control.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        private void ExecuteVolumeControl(StrictSide side)
        {
            this.ModifyTrimmer(this.TrimmerName, this.IsChecked(side), null, side);
        }

        /// <summary>
        /// The volume control commands factory.
        /// </summary>
        [ImportingFactory]
        public delegate VolumeControlCommands Factory();
    }
}

/*
 * Specializes the shared volume-control command set for the tinnitus volume control. It supplies
 * tinnitus-specific string-key prefixes, command ids and trimmer names for the base class to use.
 * Update first refreshes a cached flag that says whether tinnitus is on for the current fitting
 * session, then passes the trimmers to the base update. CanExecuteVolumeControl later combines
 * that flag with the base modify check. Both side headers are built from the session's active
 * tinnitus program slots. Push-button graphics are only chosen for sides that have no control
 * wheel.
 */
using System;
using System.Linq;

using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.TinnitusVolumeControl
{
    [Export(typeof(TinnitusVolumeControlCommands), IsSingleton = false)]
    public class TinnitusVolumeControlCommands : VolumeControlCommands
    {
        #region Fields

        /// <summary>
        /// Written only in Update, so it stays false until Update has run once. Until then
        /// CanExecuteVolumeControl denies every side.
        /// </summary>
        private bool isTinnitusOn;
        #endregion Fields

        #region Constructors

        [ImportingConstructor]
        public TinnitusVolumeControlCommands(
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<ILocalControlsSupport> localControlsSupport,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IProgramInfoProvider> programInfoProvider)
            : base(
                provideFittingSession,
                selectionSupport,
                stringResolver,
                trimmerManager,
                undoRedoManager,
                localControlsSupport,
                tinnitusSupport,
                programInfoProvider)
        {
        }

        #endregion Constructors

        #region Delegates

        /// <summary>
        /// Factory signature that the composition attributes bind to this type. The export is
        /// marked non-singleton, so instances are not shared.
        /// </summary>
        [ImportingFactory]
        public delegate TinnitusVolumeControlCommands Factory();

        #endregion Delegates

        #region Properties

        /// <summary>
        /// These overridden prefixes, ids and trimmer names keep tinnitus commands, labels, undo
        /// entries and trimmers apart from those of the ordinary volume control that shares the
        /// same base class.
        /// </summary>
        protected override string DefaultCommandLabelPrefix
        {
            get { return "String.TinnitusVolumeControl.Control.Command.Label."; }
        }

        protected override string UndoRedoLabelPrefix
        {
            get { return "String.UndoRedo.TinnitusVolumeControl."; }
        }

        protected override string CommandIdPrefix
        {
            get { return "TinnitusVolumeControl.VolumeControl."; }
        }

        protected override string SynchronizeId
        {
            get { return "TinnitusVolumeControl.BinauralVolumeControl"; }
        }

        protected override string SynchronizeLabelKey
        {
            get { return "String.TinnitusVolumeControl.BinauralCoordination"; }
        }

        protected override string TrimmerName
        {
            get { return "TinnitusVolumeControlOnOff"; }
        }

        protected override string BinauralTrimmerName
        {
            get { return "BinauralTinnitusVolumeControlOnOff"; }
        }

        protected override string ControlDirectionTrimmerName
        {
            get { return "TinnitusControlDirectionOnOff"; }
        }

        /// <summary>
        /// Both headers call the same side-independent method, so left and right always show the
        /// same text. Each read queries the session again instead of caching the result.
        /// </summary>
        public override string LeftHeader => this.GetFormattedHeader();

        public override string RightHeader => this.GetFormattedHeader();
        #endregion Properties

        #region Methods

        public override void Update(Trimmer[] trimmers)
        {
            // Refreshed before base.Update so that CanExecuteVolumeControl reads this session's
            // current tinnitus state instead of the one from the previous update.
            this.isTinnitusOn = this.TinnitusSupport.Value.IsTinnitusOn(this.ProvideFittingSession.Value.SessionId);
            base.Update(trimmers);
        }
        #endregion Methods

        protected override void UpdateAdditionalInfo(StrictSide side)
        {
            // The tinnitus control shows no additional info on either side, so the entry is
            // cleared instead of computed.
            this.AdditionalInfo[side] = null;
        }

        /// <summary>
        /// Returns null for a side with a control wheel. It also returns null when the tinnitus
        /// volume control is disabled on that side, or when the direction trimmer reports None.
        /// </summary>
        protected override string GetGraphicKey(StrictSide side, Trimmer[] trimmers)
        {
            if (!this.LocalControlsSupport.Value.HasControlWheel(side))
            {
                bool isVolumeControlEnabled = this.LocalControlsSupport.Value.IsTinnitusVolumeControlEnabled(side, trimmers);
                var changeDirection = PushButtonTrimmerHelper.GetPushButtonChangeDirection(trimmers, side, "TinnitusControlDirectionOnOff");

                if (isVolumeControlEnabled && changeDirection != PushButtonChangeDirection.None)
                {
                    switch (changeDirection)
                    {
                        case PushButtonChangeDirection.Down:
                            // The softer key carries no side suffix, while louder and turn-around
                            // append the side. For example, Up on the left gives
                            // SinglePushButtonVolume.Louder.Left.
                            return $"SinglePushButtonVolume.Softer";

                        case PushButtonChangeDirection.Up:
                            return $"SinglePushButtonVolume.Louder.{side}";

                        case PushButtonChangeDirection.TurnAround:
                            return $"SinglePushButtonTurn.TurnAround.{side}";
                    }
                }
            }

            return null;
        }

        private string GetFormattedHeader()
        {
            // Materialized to an array and passed to the program info provider, which formats the
            // slots and the header key into one display string.
            var tinnitusSlots = this.TinnitusSupport.Value.GetActiveTinnitusProgramSlots(this.ProvideFittingSession.Value.SessionId).ToArray();
            return this.ProgramInfoProvider.Value.GetProgramsDisplayString(tinnitusSlots, "String.TinnitusVolumeControl.Control.Header.VolumeControl");
        }

        protected override bool CanExecuteVolumeControl(StrictSide side)
        {
            // Both the base modify check and the cached tinnitus flag must hold. With tinnitus
            // off, the command stays disabled even where the volume control could otherwise be
            // modified.
            return this.CanModifyVolumeControl(side) && this.isTinnitusOn;
        }
    }
}

using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    /// <summary>
    ///     Call Control commands.
    /// </summary>
    [Export(typeof(CallControlCommands), IsSingleton = false)]
    public class CallControlCommands : PushButtonsCommands
    {
        /// <summary>
        ///     The Factory delegate.
        /// </summary>
        [ImportingFactory]
        public delegate CallControlCommands Factory();

        // Stores per side whether the call control trimmer can be modified.
        private readonly ObservableSideable<bool> canModifyCallControl;

        /// <inheritdoc />
        public override bool IsBinauralCoordinationAvailable => Left != null
                                                                && Right != null
                                                                && Left.IsEnabled
                                                                && Right.IsEnabled
                                                                && Left.IsChecked
                                                                && Right.IsChecked
                                                                && BinauralCompatibleInstruments;

        /// <inheritdoc />
        public override bool NeedsBinauralCoordinationHeader => false;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CallControlCommands"/> class.
        /// </summary>
        /// <param name="provideFittingSession">The session service.</param>
        /// <param name="selectionSupport">Selection support.</param>
        /// <param name="stringResolver">The string resolver.</param>
        /// <param name="trimmerManager">The trimmer manager.</param>
        /// <param name="undoRedoManager">The undo redo manager.</param>
        /// <param name="localControlsSupport">The local controls support.</param>
        [ImportingConstructor]
        public CallControlCommands(
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<ILocalControlsSupport> localControlsSupport)
            : base(provideFittingSession, selectionSupport, stringResolver, trimmerManager, undoRedoManager, localControlsSupport)
        {
            Behavior = LocalControlBehavior.PressForCallControl;

            canModifyCallControl = new ObservableSideable<bool>();
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            base.Initialize();

            Left = CreateSideCommand(StrictSide.Left);
            Right = CreateSideCommand(StrictSide.Right);

            // No-op command kept checked; it only supplies the binaural toggle's state and id.
            Synchronize = new UICommand(() => { }) { Id = "PushButtons.BinauralCallControl", IsChecked = true };
        }

        /// <inheritdoc />
        public override void Update(Trimmer[] trimmers)
        {
            base.Update(trimmers);

            UpdateSide(StrictSide.Left, trimmers);
            UpdateSide(StrictSide.Right, trimmers);

            // Refresh after both sides update so CanExecute and availability reflect the new
            // values.
            Left.Refresh();
            Right.Refresh();
            Synchronize.Refresh();
        }

        /// <summary>
        ///     Create a side command for Push for Call Control.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns>A side command for Push for Call Control.</returns>
        protected virtual IUICommand CreateSideCommand(StrictSide side)
        {
            // Label comes from Behavior, so a subclass that changes Behavior in its constructor
            // changes the label too.
            return new UICommand(() => ExecuteCallControl(side), () => CanExecuteCallControl(side), () => IsCallControlAvailable(side))
                {
                    LabelKey = DefaultCommandLabelPrefix + Behavior,
                    Id = "PushButtons.CallControl." + side,
                };
        }

        /// <summary>
        ///     Check if the call control should be avaiable for the given side.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns><c>True</c> if the commands should be available, <c>False</c> otherwise.</returns>
        protected virtual bool IsCallControlAvailable(StrictSide side)
        {
            // Needs both an instrument on the side and at least one push button on it.
            return HasInstrument[side] && LocalControlsSupport.Value.HasAnyPushButton(side);
        }
      
        /// <summary>
        ///     Check if the command can execute.
        /// </summary>
        /// <param name="side">The side to check.</param>
        /// <returns><c>True</c> if it should be possible to execute the command, <c>False</c> otherwise.</returns>
        protected bool CanExecuteCallControl(StrictSide side)
        {
            return canModifyCallControl[side];
        }

        /// <summary>
        ///     Execute the call control command.
        /// </summary>
        /// <param name="side">The side to execute for.</param>
        protected void ExecuteCallControl(StrictSide side)
        {
            // With both instruments present, the value from the pressed side is written to both,
            // keeping call control the same on left and right.
            if (HasInstrument[side.Flip()])
            {
                ModifyTrimmer(TrimmerPath.Names.BinauralLocalControlPath.CallControlOnOff, IsChecked(side), null, side, side.Flip());
            }
            else
            {
                ModifyTrimmer(TrimmerPath.Names.BinauralLocalControlPath.CallControlOnOff, IsChecked(side), null, side);
            }
        }

        private void UpdateSide(StrictSide side, IEnumerable<Trimmer> trimmers)
        {
            if (IsCallControlAvailable(side))
            {
                // A missing trimmer leaves the previous checked and modifiable state unchanged.
                var trimmerCallControl = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, TrimmerPath.Names.BinauralLocalControlPath.CallControlOnOff);

                if (trimmerCallControl != null)
                {
                    var isChecked = PushButtonTrimmerHelper.ExtractTrimmerValue(trimmerCallControl);

                    this[side].IsChecked = isChecked;
                    // A read-only trimmer blocks execution through CanExecuteCallControl.
                    canModifyCallControl[side] = !trimmerCallControl.IsReadOnly;
                }
            }
        }
    }
}

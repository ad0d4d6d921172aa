/*
 * Adds per-side CROS awareness to the mute push-button commands. Before base initialization and
 * before each trimmer update, CROS reception is read for each side and stored in
 * HasCrosInstrument. A side whose flag changed gets a freshly built command. A CROS side is
 * offered mute even when the base rules would not offer it, and its header and description keys
 * gain a ".Cros" suffix.
 */
using System;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    [Export]
    public class MuteGenieCommands : MuteCommands
    {
        [ImportingFactory]
        public delegate MuteGenieCommands Factory();

        /// <summary>
        /// Per-side flag written only by ResetHasCrosInstrument and read by availability, header
        /// and description logic.
        /// </summary>
        public Sideable<bool> HasCrosInstrument { get; }

        private readonly Lazy<ICROSSupport> crosSupport;

        [ImportingConstructor]
        public MuteGenieCommands(Lazy<IProvideFittingSession> provideFittingSession, Lazy<ISelectionSupport> selectionSupport, Lazy<IPhoenixStringResolver> stringResolver, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<ILocalControlsSupport> localControlsSupport, Lazy<ICROSSupport> crosSupport)
            : base(provideFittingSession, selectionSupport, stringResolver, trimmerManager, undoRedoManager, localControlsSupport)
        {
            this.crosSupport = crosSupport;
            HasCrosInstrument = new Sideable<bool>();
        }

        public override void Initialize()
        {
            // Runs before base.Initialize so the base works with current CROS flags and any
            // rebuilt commands.
            ResetHasCrosInstrument();
            base.Initialize();
        }

        public override void Update(Trimmer[] trimmers)
        {
            ResetHasCrosInstrument();
            base.Update(trimmers);
        }

        protected override IUICommand CreateSideCommand(StrictSide side)
        {
            // The availability lambda calls the overridden IsMuteAvailable, so a CROS side reports
            // mute as available.
            return new UICommand(() => { ExecuteMute(side); }, () => CanExecuteMute(side), () => IsMuteAvailable(side),
                        null, null)
            {
                LabelKey = DefaultCommandLabelPrefix + Behavior,
                Id = "PushButtons.Mute." + side,
                DescriptionKey = GetDescriptionKey(side)
            };
        }

        protected override bool IsMuteAvailable(StrictSide side)
        {
            // Mute is also available for CROS devices.
            return base.IsMuteAvailable(side) || HasCrosInstrument.Value(side);
        }

        protected override string GetHeaderKey(LocalControlBehavior behavior, StrictSide side)
        {
            string nominalHeaderKey = base.GetHeaderKey(behavior, side);
            string crosHeaderKey = nominalHeaderKey + ".Cros";

            // Example: a base key K becomes "K.Cros" on a CROS side, and other sides keep K.
            return HasCrosInstrument.Value(side) ? crosHeaderKey : nominalHeaderKey;
        }

        private void ResetHasCrosInstrument()
        {
            foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // Reception is queried for the flipped side, so a side counts as CROS when
                // reception is reported for the opposite side.
                bool hasCrosInstrument = crosSupport.Value.GetCROSReception(ProvideFittingSession.Value.SessionId, side.Flip());

                if (hasCrosInstrument != HasCrosInstrument.Value(side))
                {
                    // The flag is assigned first because CreateSideCommand reads it for the
                    // description key; unchanged sides keep their existing command.
                    HasCrosInstrument.Assign(side, hasCrosInstrument);
                    this[side] = CreateSideCommand(side);
                }
            }
        }

        private string GetDescriptionKey(StrictSide side)
        {
            // Null for non-CROS sides; a CROS side gets its label key plus ".Cros".
            if (!HasCrosInstrument.Value(side)) return null;

            // This string is never displayed (except on screen readers). It's just very handy to have different 
            // strings for "mute" versus "mute cros" to make sure you get the correct header.

            return DefaultCommandLabelPrefix + Behavior + ".Cros";
        }
    }
}

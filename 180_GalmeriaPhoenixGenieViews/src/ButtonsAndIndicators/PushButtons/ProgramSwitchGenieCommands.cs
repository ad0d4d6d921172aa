/*
 * Adds per-side CROS awareness to the program-switch push-button commands. Initialize and Update
 * both refresh the per-side CROS flags before handing control to the base class. A side whose flag
 * changed has its command rebuilt through the overridden CreateSideCommand. A CROS side is offered
 * program switching even when the base rules deny it. It keeps the same label key as other sides,
 * but gets a ".Cros" description key.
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
    public class ProgramSwitchGenieCommands : ProgramSwitchCommands
    {
        [ImportingFactory]
        public delegate ProgramSwitchGenieCommands Factory();

        public Sideable<bool> HasCrosInstrument { get; }

        private readonly Lazy<ICROSSupport> crosSupport;

        [ImportingConstructor]
        public ProgramSwitchGenieCommands(Lazy<IProvideFittingSession> provideFittingSession, Lazy<ISelectionSupport> selectionSupport, Lazy<IPhoenixStringResolver> stringResolver, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<ILocalControlsSupport> localControlsSupport, Lazy<ICROSSupport> crosSupport)
            : base(provideFittingSession, selectionSupport, stringResolver, trimmerManager, undoRedoManager, localControlsSupport)
        {
            this.crosSupport = crosSupport;
            HasCrosInstrument = new Sideable<bool>();
        }

        public override void Initialize()
        {
            // Flags are refreshed before base.Initialize so the base sees rebuilt commands and
            // current availability.
            ResetHasCrosInstrument();
            base.Initialize();
        }

        public override void Update(Trimmer[] trimmers)
        {
            // Refreshed on every update, ahead of the base trimmer handling.
            ResetHasCrosInstrument();
            base.Update(trimmers);
        }

        protected override IUICommand CreateSideCommand(StrictSide side)
        {
            // The availability lambda is evaluated on demand and goes through the overridden
            // IsProgramSwitchAvailable.
            return new UICommand(() => { ExecuteProgramSwitch(side); }, () => CanExecuteProgramSwitch(side), () => IsProgramSwitchAvailable(side),
                                     null, null)
            {
                LabelKey = GetLabelKey(side),
                Id = "PushButtons.ProgramSwitch." + side,
                DescriptionKey = GetDescriptionKey(side)
            };
        }

        /// <summary>
        /// True when the base allows it or the side has a CROS instrument.
        /// </summary>
        protected override bool IsProgramSwitchAvailable(StrictSide side)
        {
            // ProgramSwitch is also available for CROS devices.
            return base.IsProgramSwitchAvailable(side) || HasCrosInstrument.Value(side);
        }

        private void ResetHasCrosInstrument()
        {
            foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // The query uses the opposite side, so the right side is flagged when reception is
                // reported for the left, and vice versa.
                bool hasCrosInstrument = crosSupport.Value.GetCROSReception(ProvideFittingSession.Value.SessionId, side.Flip());

                if (hasCrosInstrument != HasCrosInstrument.Value(side))
                {
                    // Assigned before CreateSideCommand because GetDescriptionKey reads this flag;
                    // without the change check, every update would replace both commands.
                    HasCrosInstrument.Assign(side, hasCrosInstrument);
                    this[side] = CreateSideCommand(side);
                }
            }
        }

        /// <summary>
        /// The side argument is unused, so both sides always get the same label key.
        /// </summary>
        private string GetLabelKey(StrictSide side)
        {
            // A CROS side shares the label key; the ".Cros" description key tells the two apart.
            return DefaultCommandLabelPrefix + Behavior;
        }

        private string GetDescriptionKey(StrictSide side)
        {
            // Null for non-CROS sides; otherwise the label key with ".Cros" appended, e.g. "P.B"
            // gives "P.B.Cros".
            if (!HasCrosInstrument.Value(side)) return null;

            // This string is never displayed (except on screen readers). It's just very handy to have different 
            // strings for "program switch" versus "program switch (cros)" to make sure you get the correct header.

            return DefaultCommandLabelPrefix + Behavior + ".Cros";
        }
    }
}

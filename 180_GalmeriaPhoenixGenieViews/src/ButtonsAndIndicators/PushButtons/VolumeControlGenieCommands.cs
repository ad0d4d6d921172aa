/*
 * Adds per-side CROS awareness to the volume-control push-button commands. Before base
 * initialization and each trimmer update, CROS reception for the opposite side sets each side's
 * HasCrosInstrument flag. A side whose flag changes gets a new command from the base
 * CreateSideCommand. On CROS sides, volume control is made available, a ".Cros" description
 * resolver is attached, and the header string is taken unformatted from the header key.
 */
using System;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    [Export]
    public class VolumeControlGenieCommands : VolumeControlCommands
    {
        [ImportingFactory]
        public delegate VolumeControlGenieCommands Factory();

        public Sideable<bool> HasCrosInstrument { get; }

        private readonly Lazy<ICROSSupport> crosSupport;

        [ImportingConstructor]
        public VolumeControlGenieCommands(Lazy<IProvideFittingSession> provideFittingSession, Lazy<ISelectionSupport> selectionSupport, Lazy<IPhoenixStringResolver> stringResolver, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<ILocalControlsSupport> localControlsSupport, Lazy<ITinnitusSupport> tinnitusSupport, Lazy<ICROSSupport> crosSupport, Lazy<IProgramInfoProvider> programInfoProvider)
            : base(provideFittingSession, selectionSupport, stringResolver, trimmerManager, undoRedoManager, localControlsSupport, tinnitusSupport, programInfoProvider)
        {
            this.crosSupport = crosSupport;
            HasCrosInstrument = new Sideable<bool>();
        }

        public override void Initialize()
        {
            // Must precede base.Initialize so the base configures commands with current CROS
            // flags.
            ResetHasCrosInstrument();
            base.Initialize();
        }

        public override void Update(Trimmer[] trimmers)
        {
            // Flags are refreshed before the base processes trimmers, because reception can differ
            // between updates.
            ResetHasCrosInstrument();
            base.Update(trimmers);
        }

        /// <summary>
        /// Replaces the base resource setup so each command also receives a description resolver,
        /// which is null for non-CROS sides.
        /// </summary>
        protected override void SetResourceDelegates(StrictSide side, string labelKey)
        {
            this[side].SetResourceDelegates(StringResolver.Value.GetStringResolver(labelKey), GetDescriptionResolver(side));
            // Refresh follows SetResourceDelegates so the command picks up the new resolvers.
            this[side].Refresh();
        }

        /// <summary>
        /// True when the base allows it or the side has a CROS instrument.
        /// </summary>
        protected override bool IsVolumeControlAvailable(StrictSide side)
        {
            // Volume control is also available for CROS devices.
            return base.IsVolumeControlAvailable(side) || HasCrosInstrument.Value(side);
        }

        /// <summary>
        /// CROS sides skip the base formatting and resolve the header key directly, since those
        /// strings are already formatted.
        /// </summary>
        protected override string GetFormattedHeader(StrictSide side)
        {
            // The phoenix string cros headers are formatted already.

            return HasCrosInstrument.Value(side) ? this.GetHeaderKey(Behavior, side).GetString() : base.GetFormattedHeader(side);
        }

        private void ResetHasCrosInstrument()
        {
            foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // The flipped side is queried: a side counts as CROS when reception is reported
                // for the other side.
                bool hasCrosInstrument = crosSupport.Value.GetCROSReception(ProvideFittingSession.Value.SessionId, side.Flip());

                if (hasCrosInstrument != HasCrosInstrument.Value(side))
                {
                    HasCrosInstrument.Assign(side, hasCrosInstrument);
                    // Only a changed side is rebuilt; the flag is assigned first so the new
                    // command and later calls see the new value.
                    this[side] = CreateSideCommand(side);
                }
            }
        }

        private Func<object> GetDescriptionResolver(StrictSide side)
        {
            // Returns null for non-CROS sides so they get no description resolver.
            if (!HasCrosInstrument.Value(side)) return null;

            // This string is never displayed (except on screen readers). It's just very handy to have different 
            // strings for "volume control" versus "volume control cros" to make sure you get the correct header.

            return StringResolver.Value.GetStringResolver(DefaultCommandLabelPrefix + Behavior + ".Cros");
        }

    }
}

/*
 * Builds the read-only overview of the tinnitus volume control for both sides and adds CROS
 * handling to the shared volume control overview. Initialize and Update first refresh which sides
 * have an instrument and which sides receive a CROS signal. The per-side updates, binaural
 * coordination, header keys and descriptions all branch on those flags. Update then processes left
 * and right and decides whether coordination info applies. It finishes by rebuilding label keys
 * and then descriptions. HasCrosInstrument is the state that these steps share.
 */
using System;
using System.Linq;

using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.TinnitusVolumeControl
{
    [Export(typeof(TinnitusVolumeControlOverview), IsSingleton = false)]
    public class TinnitusVolumeControlOverview : VolumeControlOverview
    {
        #region Fields

        /// <summary>
        /// Used by UpdateHasCrosInstruments to query CROS reception for the current session.
        /// </summary>
        private readonly Lazy<ICROSSupport> crosSupport;
        private readonly Lazy<IProvideFittingSession> provideFittingSession;

        #endregion Fields

        #region Constructors

        [ImportingConstructor]
        public TinnitusVolumeControlOverview(
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<ICROSSupport> crosSupport,
            Lazy<ILocalControlsSupport> localControlsSupport)
            : base(stringResolver, selectionSupport, localControlsSupport)
        {
            this.provideFittingSession = provideFittingSession;

            this.crosSupport = crosSupport;
            // Starts as a fresh instance and is filled in by UpdateHasCrosInstruments during
            // Initialize and Update.
            this.HasCrosInstrument = new Sideable<bool>();
        }

        #endregion Constructors

        #region Delegates

        [ImportingFactory]
        public delegate TinnitusVolumeControlOverview Factory();

        #endregion Delegates

        #region Properties

        protected override string DescriptionKeyPrefix
        {
            get { return "String.TinnitusVolumeControl.Overview.Description."; }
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
        /// A single CROS side is enough to make Update run binaural coordination, even when the
        /// instruments are not a binaural-compatible pair.
        /// </summary>
        protected bool AnySideHasCrosInstrument => this.HasCrosInstrument.Left || this.HasCrosInstrument.Right;

        public Sideable<bool> HasCrosInstrument { get; }
        #endregion Properties

        #region Methods

        public override void Initialize(string locale = null)
        {
            // Both flag sets are refreshed before base.Initialize, so the base initialization sees
            // current instrument and CROS state.
            this.UpdateHasInstruments();
            this.UpdateHasCrosInstruments();
            base.Initialize(locale);
        }

        public override void Update(Trimmer[] trimmers)
        {
            this.UpdateHasInstruments();
            this.UpdateHasCrosInstruments();

            // Collects each non-CROS side's on/off trimmer value for the coordination graphic.
            // CROS sides are left unassigned here.
            var isBinauralValues = new Sideable<bool>();

            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // A CROS side is updated as off, and its own on/off trimmer is not consulted.
                if (this.HasCrosInstrument.Value(side))
                {
                    this.UpdateSide(side, trimmers, false);
                }
                else
                {
                    var trimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, this.TrimmerName);
                    // For example, a left trimmer that reads as on stores true for Left, and that
                    // side is then updated with true.
                    isBinauralValues.Assign(side, PushButtonTrimmerHelper.ExtractTrimmerValue(trimmer));
                    this.UpdateSide(side, trimmers, isBinauralValues.Value(side));
                }
            }

            // The && binds tighter than ||. Coordination therefore runs when both sides have
            // binaural-compatible instruments, or when any side receives CROS. In every other case
            // Synchronize is not touched by this update.
            if (this.HasInstrument.Left && this.HasInstrument.Right && this.BinauralCompatibleInstruments
                || this.AnySideHasCrosInstrument)
            {
                this.UpdateBinauralCoordination(trimmers, isBinauralValues);
            }

            this.UpdateLabelKeys();
            this.UpdateDescription(trimmers);
        }

        protected override void UpdateBinauralCoordination(Trimmer[] trimmers, Sideable<bool> values)
        {
            // The enabled state comes from the binaural trimmer through local controls support.
            // When it is enabled, both the header key and the graphic are set. With only CROS
            // present, just the header key is set and the graphic is left as it was. Otherwise the
            // coordination info is removed.
            this.IsBinauralCoordinationEnabled = this.LocalControlsSupport.Value.IsBinauralLocalControlEnabled(this.BinauralTrimmerName, trimmers);

            if (this.IsBinauralCoordinationEnabled)
            {
                this.Synchronize.LabelKey = GetBinauralCoordinationHeaderKey(this.Behavior);
                this.Synchronize.GraphicKey = this.GetCoordinationGraphicKey(values);
            }
            else if (this.AnySideHasCrosInstrument)
            {
                this.Synchronize.LabelKey = GetBinauralCoordinationHeaderKey(this.Behavior);
            }
            else
            {
                this.RemoveCoordinationInfo();
            }
        }

        protected override string GetHeaderKey(LocalControlBehavior function, StrictSide side)
        {
            // For example, a CROS side whose function key is K gets K.Cros. A side without CROS
            // gets the plain key from the single-argument overload.
            string suffix = this.HasCrosInstrument.Value(side) ? ".Cros" : "";
            return GetHeaderKey(function) + suffix;
        }

        protected override void UpdateDescription(Trimmer[] trimmers)
        {
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // Per side, the keys are stored first, then the overview items are set up and the
                // side view is refreshed. The refresh therefore happens after the new keys are in
                // place.
                this.DescriptionKeys.Assign(side, this.GetDescriptionKey(side, trimmers));
                this.SetupOverviewItems(side);
                this[side].Refresh();
            }
        }

        protected override string[] GetDescriptionKey(StrictSide side, Trimmer[] trimmers)
        {
            // Returns null when the usage collection or the side's usage list is missing. It also
            // returns null when every usage is stepwise volume control and the side has no CROS.
            // All is true for an empty list, so an empty list on a non-CROS side also gives null.
            // A CROS side with only stepwise use still gets keys.
            if (this.LocalControlUsage?.Value(side) == null
                || (this.LocalControlUsage.Value(side).All(usageKeyPart => usageKeyPart == LocalControlUse.VolumeControlStepWise)
                    && !this.HasCrosInstrument.Value(side)))
            {
                return null;
            }

            // Each usage key part gets the description prefix. For example, part P becomes
            // String.TinnitusVolumeControl.Overview.Description.P.
            return this.GetUsageKeyPart(side, trimmers).Select(usageKeyPart => this.DescriptionKeyPrefix + usageKeyPart).ToArray();
        }

        protected override string[] GetDescriptionStrings(StrictSide side)
        {
            var defaultReturnValue = base.GetDescriptionStrings(side);

            // For a CROS side with a non-null base result, the base descriptions are replaced by
            // one transmitter description resolved in that side's locale. A null base result stays
            // null, even for a CROS side.
            if (defaultReturnValue != null && this.HasCrosInstrument.Value(side))
            {
                const string transmitterUsageKeyPart = "CrosTransmitter";
                // The resulting key is
                // String.TinnitusVolumeControl.Overview.Description.CrosTransmitter.TinnitusVolumeControl.
                var keyPart = transmitterUsageKeyPart + ".TinnitusVolumeControl";
                var key = this.DescriptionKeyPrefix + keyPart;

                return new[] { this.PhoenixStringResolver.Value.GetString(key, this[side].Locale) };
            }
            else
            {
                return defaultReturnValue;
            }
        }

        private void UpdateLabelKeys()
        {
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                this[side].LabelKey = GetHeaderKey(this.Behavior, side);
            }
        }

        private void UpdateHasInstruments()
        {
            var instruments = this.SelectionSupport.Value.Instruments;

            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // A side counts as having an instrument when the selection holds a non-null entry
                // for it.
                this.HasInstrument[side] = instruments[side] != null;
            }
        }

        private void UpdateHasCrosInstruments()
        {
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // Each side's flag comes from a reception query made with side.Flip() rather than
                // with the side itself.
                this.HasCrosInstrument.Assign(side, this.crosSupport.Value.GetCROSReception(this.provideFittingSession.Value.SessionId, side.Flip()));
            }
        }
        #endregion Methods
    }
}

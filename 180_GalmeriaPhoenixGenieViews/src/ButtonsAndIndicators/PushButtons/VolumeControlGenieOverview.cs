/*
 * Builds the two-sided volume-control overview, adding CROS handling on top of
 * VolumeControlOverview. Update refreshes the per-side instrument and CROS flags, then sets each
 * side's usage and push-button variant through the UpdateSide override. Binaural coordination runs
 * when both sides are fitted and compatible or any side is CROS, and labels and descriptions are
 * rebuilt last. In a CROS pairing, descriptions change on both sides: the flagged side gets
 * transmitter text and the other side receiver text, each appended to the base description.
 */
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.BusinessTierFacade.TrimmerDefinitions;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Environment;
using System;
using System.Linq;
using System.Text;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    /// <summary>
    /// Non-singleton export, so each instance keeps its own HasCrosInstrument state.
    /// </summary>
    [Export(typeof(VolumeControlGenieOverview), IsSingleton = false)]
    public class VolumeControlGenieOverview : VolumeControlOverview
    {
        [ImportingFactory]
        public delegate VolumeControlGenieOverview Factory();

        /// <summary>
        /// Resolved only when first used; queried once per side for CROS reception in
        /// UpdateHasCrosInstruments.
        /// </summary>
        private readonly Lazy<ICROSSupport> crosSupport;
        private readonly Lazy<IProvideFittingSession> provideFittingSession;

        /// <summary>
        /// True for a side when the opposite side reports CROS reception; read by UpdateSide, the
        /// key methods and GetDescriptionStrings.
        /// </summary>
        public Sideable<bool> HasCrosInstrument { get; }

        protected bool AnySideHasCrosInstrument
        {
            get
            {
                return HasCrosInstrument.Left || HasCrosInstrument.Right;
            }
        }

        [ImportingConstructor]
        public VolumeControlGenieOverview(Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IProvideFittingSession> provideFittingSession,            
            Lazy<ICROSSupport> crosSupport,
            Lazy<ILocalControlsSupport> localControlsSupport) : base(stringResolver, selectionSupport, localControlsSupport)
        {
            this.provideFittingSession = provideFittingSession;
            this.crosSupport = crosSupport;

            this.HasCrosInstrument = new Sideable<bool>();
        }

        /// <summary>
        /// Flags are refreshed before base.Initialize, so anything it reads through the overrides
        /// sees the current pairing.
        /// </summary>
        public override void Initialize(string locale = null)
        {
            this.UpdateHasInstruments();
            this.UpdateHasCrosInstruments();
            base.Initialize(locale);
        }

        public override void Update(Trimmer[] trimmers)
        {
            this.UpdateHasInstruments();
            this.UpdateHasCrosInstruments();

            // Holds each non-CROS side's trimmer value for the coordination graphic; a CROS side
            // is never assigned here.
            Sideable<bool> sideableUseCalculateBehavior = new Sideable<bool>();

            foreach (var side in StrictSide.BothSides)
            {
                // The false passed for a CROS side has no effect, because the UpdateSide override
                // ignores useVc on a CROS side.
                if (this.HasCrosInstrument.Value(side))
                {
                    this.UpdateSide(side, trimmers, false);
                    continue;
                }

                var trimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, this.TrimmerName);
                sideableUseCalculateBehavior.Assign(side, PushButtonTrimmerHelper.ExtractTrimmerValue(trimmer));
                this.UpdateSide(side, trimmers, sideableUseCalculateBehavior.Value(side));
            }

            // Reads as (both fitted and binaurally compatible) or any side CROS, because && binds
            // tighter than ||.
            if (this.HasInstrument.Left && this.HasInstrument.Right && this.BinauralCompatibleInstruments
                || this.AnySideHasCrosInstrument)
            {
                this.UpdateBinauralCoordination(trimmers, sideableUseCalculateBehavior);
            }

            this.UpdateLabelKeys();
            this.UpdateDescription(trimmers);
        }

        /// <summary>
        /// Three outcomes: if coordination is enabled, both header and graphic are set; if it is
        /// disabled with a CROS pairing, only the header is set; otherwise the coordination info is
        /// removed.
        /// </summary>
        protected override void UpdateBinauralCoordination(Trimmer[] trimmers, Sideable<bool> values)
        {
            this.IsBinauralCoordinationEnabled = this.LocalControlsSupport.Value.IsBinauralLocalControlEnabled(this.BinauralTrimmerName, trimmers);

            if (this.IsBinauralCoordinationEnabled)
            {
                this.Synchronize.LabelKey = this.GetBinauralCoordinationHeaderKey(this.Behavior);
                this.Synchronize.GraphicKey = this.GetCoordinationGraphicKey(values);
            }
            else if (AnySideHasCrosInstrument)
            {
                this.Synchronize.LabelKey = this.GetBinauralCoordinationHeaderKey(this.Behavior);
            }
            else
            {
                // Binaural coordination is not supported. Hide the corresponding UI elements.
                this.RemoveCoordinationInfo();
            }
        }

        /// <summary>
        /// Appends ".Cros" to the function's base key on a CROS side, e.g. K becomes K.Cros.
        /// </summary>
        protected override string GetHeaderKey(LocalControlBehavior function, StrictSide side)
        {
            var crosStringKey = this.HasCrosInstrument.Value(side) ? ".Cros" : "";
            return base.GetHeaderKey(function) + crosStringKey;
        }

        /// <summary>
        /// With the left side flagged, the left description gets the text for prefix +
        /// CrosTransmitter.VolumeControl and the right gets prefix + CrosReceiver.VolumeControl;
        /// with no CROS side, the base strings are returned unchanged.
        /// </summary>
        protected override string[] GetDescriptionStrings(StrictSide side)
        {
            var originalStrings = base.GetDescriptionStrings(side);

            // Single() requires the base to return exactly one string here and throws
            // InvalidOperationException for an empty or multi-element array; a null base result is
            // passed through unchanged.
            if (originalStrings != null && this.AnySideHasCrosInstrument)
            {
                var crosDeviceString = this.HasCrosInstrument.Value(side) ? "CrosTransmitter" : "CrosReceiver";
                var crosLocalControlString = this.DescriptionKeyPrefix + crosDeviceString + ".VolumeControl";
                var crosLocalControlPhoenixString = this.PhoenixStringResolver.Value.GetString(crosLocalControlString, this[side].Locale);

                return new string[] {
                    originalStrings.Single() + crosLocalControlPhoenixString
                };
            }
            return originalStrings;
        }

        /// <summary>
        /// No side is treated separately for CROS here; every side, flagged or not, takes the base
        /// description key.
        /// </summary>
        protected override void UpdateDescription(Trimmer[] trimmers)
        {
            foreach (var side in StrictSide.BothSides)
            {
                this.DescriptionKeys.Assign(side, this.GetDescriptionKey(side, trimmers));
                this.SetupOverviewItems(side);
                this[side].Refresh();
            }
        }

        /// <summary>
        /// Branch order matters: CROS first, then a single-and-double push button, then a control
        /// wheel, with a single push button as the fallback. useVc chooses the volume-control usage
        /// over SingleUseCase; e.g. a wheel side with useVc true gets WheelVolumeControl.
        /// </summary>
        protected override void UpdateSide(StrictSide side, Trimmer[] trimmers, bool useVc)
        {
            // A CROS side always gets VolumeControl with the Simple variant, whatever useVc is.
            if (this.HasCrosInstrument.Value(side))
            {
                this.LocalControlUsage.Assign(side, LocalControlUse.VolumeControl);
                this.PushButtonVariants.Assign(side, PushButtonVariant.Simple);
                return;
            }
            else if (this.LocalControlsSupport.Value.HasSingleAndDoublePushButton(side))
            {
                this.LocalControlUsage.Assign(side, useVc ? LocalControlUse.VolumeControl : LocalControlUse.SingleUseCase);
                this.PushButtonVariants.Assign(side, PushButtonVariant.Double);
                return;
            }
            else if (this.LocalControlsSupport.Value.HasControlWheel(side))
            {
                // This branch assigns no push-button variant, so the side keeps whatever variant
                // it had before.
                this.LocalControlUsage.Assign(side, useVc ?  LocalControlUse.WheelVolumeControl : LocalControlUse.SingleUseCase);               
                return;
            }

            // default for HasSinglePushButton()
            this.LocalControlUsage.Assign(side, useVc ? LocalControlUse.VolumeControl : LocalControlUse.SingleUseCase);
        }



        private void UpdateLabelKeys()
        {
            foreach (var side in StrictSide.BothSides)
            {
                this[side].LabelKey = this.GetHeaderKey(this.Behavior, side);
            }
        }

        /// <summary>
        /// A side counts as fitted when the selection holds a non-null instrument key for it.
        /// </summary>
        private void UpdateHasInstruments()
        {
            ObservableSideable<InstrumentKey> customerInstruments = this.SelectionSupport.Value.Instruments;

            foreach (var side in StrictSide.BothSides)
            {
                this.HasInstrument[side] = customerInstruments[side] != null;
            }
        }

        /// <summary>
        /// Each side's flag comes from the opposite side's reception (side.Flip()), so reception on
        /// the right flags only the left.
        /// </summary>
        private void UpdateHasCrosInstruments()
        {
            foreach (var side in StrictSide.BothSides)
            {
                this.HasCrosInstrument.Assign(side,
                    this.crosSupport.Value.GetCROSReception(this.provideFittingSession.Value.SessionId, side.Flip()));
            }
        }
    }
}

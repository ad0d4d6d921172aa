using System;
using System.Linq;

using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    [Export]
    public class MuteGenieOverview : MuteOverview
    {
        [ImportingFactory]
        public delegate MuteGenieOverview Factory();

        public Sideable<bool> HasCrosInstrument { get; }

        protected bool AnySideHasCrosInstrument
        {
            get { return HasCrosInstrument.Left || HasCrosInstrument.Right; }
        }

        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<ICROSSupport> crosSupport;

        [ImportingConstructor]
        public MuteGenieOverview(Lazy<IPhoenixStringResolver> stringResolver, Lazy<ISelectionSupport> selectionSupport, Lazy<IProvideFittingSession> provideFittingSession, Lazy<ICROSSupport> crosSupport, Lazy<ILocalControlsSupport> localControlsSupport)
            : base(stringResolver, selectionSupport, localControlsSupport)
        {
            this.provideFittingSession = provideFittingSession;
            this.crosSupport = crosSupport;
            HasCrosInstrument = new Sideable<bool>();
        }

        public override void Initialize(string locale = null)
        {
            // Instrument and CROS flags must be current before the base initializes, because it
            // reads them.
            UpdateHasInstruments();
            UpdateHasCrosInstruments();
            base.Initialize(locale);
        }

        // MUTE in NOAH does not depend upon any trimmers, meaning there also are no "comrade" trimmers
        // (TrimmerManager.GetComradeTrimmers(trimmerName)).
        // We still need to update if dispatched from the TrimmerManager, since it is used also for CROS (below).

        public override void Update(Trimmer[] trimmers)
        {
            UpdateHasInstruments();
            UpdateHasCrosInstruments();
            UpdateIsRechargeable();

            // CROS sides are left at false, which is the value passed to the binaural coordination
            // graphic.
            var useMute = new Sideable<bool>();
            
            foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // Don't update Mute setting for CROS devices. CROS does not rely on trimmers, and we will always use the
                // stacked Mute presentation for these. This is great, since we in most cases won't have access to a trimmer 
                // at all, breaking phoenix behavior (trimmers and viewmodels).

                if (HasCrosInstrument.Value(side))
                {
                    // A CROS side usually has no mute trimmer, so the trimmer lookup is skipped
                    // entirely.
                    UpdateSide(side, trimmers, false);
                    continue;
                }

                Trimmer trimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, TrimmerName);
                useMute.Assign(side, PushButtonTrimmerHelper.ExtractTrimmerValue(trimmer));

                UpdateSide(side, trimmers, useMute.Value(side));
            }

            // Coordination is shown for a compatible binaural pair, or whenever any side is CROS,
            // even if only one instrument is present.
            if ((HasInstrument.Left && HasInstrument.Right && BinauralCompatibleInstruments) || AnySideHasCrosInstrument)
            {
                UpdateBinauralCoordination(trimmers, useMute);
            }

            UpdateLabelKeys();
            UpdateDescription(trimmers);
        }

        protected override void UpdateBinauralCoordination(Trimmer[] trimmers, Sideable<bool> values)
        {
            // It is 'false' if there are _any_ comrades, but also if only one mute localcontrol is set to false
            IsBinauralCoordinationEnabled = LocalControlsSupport.Value.IsBinauralLocalControlEnabled(BinauralTrimmerName, trimmers);
            // When coordination is disabled, any earlier coordination label and graphic are
            // removed.
            if (IsBinauralCoordinationEnabled)
            {
                Synchronize.LabelKey = GetBinauralCoordinationHeaderKey(Behavior);
                Synchronize.GraphicKey = GetCoordinationGraphicKey(values);
            }
            else
            {
                RemoveCoordinationInfo();
            }
        }

        protected override string GetHeaderKey(LocalControlBehavior function, StrictSide side)
        {
            // Cros transmitters are available in Mute Stacked mode only

            if(HasCrosInstrument.Value(side))
                return GetHeaderKey(function) + ".Cros";
            
            // hearing instruments are either in mute or in "multiple PB" mode.
            UpdateLabelKey(side);
            // Null when that side has no entry.
            return this[side]?.LabelKey;
        }

        protected override string[] GetDescriptionStrings(StrictSide side)
        {
            string[] descriptions = base.GetDescriptionStrings(side);

            // A null result is passed through without adding CROS text.
            if (descriptions == null) return descriptions;

            if (AnySideHasCrosInstrument)
            {
                // The transmitter side and the receiver side each get their own CROS text.
                string siteKind = HasCrosInstrument.Value(side) ? "CrosTransmitter" : "CrosReceiver";
                // Example: a rechargeable receiver side uses DescriptionKeyPrefix +
                // "CrosReceiver.Shutdown".
                string behavior = IsRechargeable.Value(side) ? ".Shutdown" : ".Mute";
                string crosKey = DescriptionKeyPrefix + siteKind + behavior;
                string crosString = PhoenixStringResolver.Value.GetString(crosKey, this[side].Locale);
                // Single() throws unless the base returned exactly one description.
                return new[] { descriptions.Single() + crosString };
            }

            return descriptions;
        }

        protected override void UpdateDescription(Trimmer[] trimmers)
        {
            foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // The description key is assigned before the overview items are built, and Refresh
                // runs last so the UI picks up both.
                DescriptionKeys.Assign(side, GetDescriptionKey(side, trimmers));
                SetupOverviewItems(side);
                this[side].Refresh();
            }
        }
        
        protected override void UpdateSide(StrictSide side, Trimmer[] trimmers, bool useMute)
        {
            
            //CROS transmitters overrule mode.
            if (HasCrosInstrument.Value(side))
            {
                // The CROS branch returns early, so the stacked mute checks below never see a CROS
                // side.
                LocalControlUsage.Assign(side, LocalControlUse.PushButtonOne);
                PushButtonVariants.Assign(side, PushButtonVariant.NoVariant);
                return;
            }

            // In mute mode, or rechargeable
            // Mute any device is handled with this.
            // CROS devices are always mute stacked.
            if (useMute && LocalControlsSupport.Value.HasSingleAndDoublePushButton(side) || HasCrosInstrument.Value(side))
            {
                if (SelectionSupport.Value.HasSuperPowerFittingLevel(SelectionSupport.Value.Instruments[side].InstrumentId))
                {   // 4 requires IsProgramAvailable(trimmers) == false
                    LocalControlUsage.Assign(side, LocalControlUse.PushButtonOne);
                }
                else
                {   // 3 requires IsProgramAvailable(trimmers) == true
                    LocalControlUsage.Assign(side, LocalControlUse.VisualIndicationsOnly);
                }

                PushButtonVariants.Assign(side, PushButtonVariant.PushButtonBFlipFlopWithShortLongPress);
                return;
            }

            if (useMute || IsRechargeable.Value(side))
            {   // This results in 0, due to only checking for "ProgramAvailability"
                LocalControlUsage.Assign(side, LocalControlUse.PushButtonOne);
                return;
            }

            // A one-element array holding the enum's default value.
            LocalControlUsage.Assign(side, new LocalControlUse[1]);
         }

        protected override void UpdateLabelKey(StrictSide side)
        {
            // Shutdown wins over the CROS header when a rechargeable instrument is present on that
            // side.
            if (HasInstrument[side] && IsRechargeable.Value(side))
            {
                this[side].LabelKey = "String.PushButtons.Overview.Header.Shutdown";
                return;
            }

            if (HasCrosInstrument.Value(side))
            {
                this[side].LabelKey = "String.PushButtons.Overview.Header.Mute.Cros";
                return;
            }

            // Never set a string for potential null entries
            if (this[side] != null)
            {
                this[side].LabelKey = "String.PushButtons.Overview.Header.Mute";
            }
        }

        private void UpdateLabelKeys()
        {
            foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
            {
                UpdateLabelKey(side);
            }
        }

        private void UpdateHasInstruments()
        {
            ObservableSideable<BusinessLogic.InstrumentSelectionManager.InstrumentKey> instruments = SelectionSupport.Value.Instruments;
            foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
            {
                HasInstrument[side] = instruments[side] != null;
            }
        }

        private void UpdateHasCrosInstruments()
        {
            foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // The flipped side is used, as in the command classes, so the flag marks the
                // transmitter side.
                HasCrosInstrument.Assign(side, crosSupport.Value.GetCROSReception(provideFittingSession.Value.SessionId, side.Flip()));
            }
        }
    }
}

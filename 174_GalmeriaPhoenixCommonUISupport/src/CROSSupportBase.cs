namespace Galmeria.Phoenix.CommonUI.Support
{
    using System;
    using System.Linq;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.Cros;
    using Galmeria.Phoenix.BusinessLogic.SessionManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// The CROS fitting support.
    /// </summary>
    public abstract class CROSSupportBase : Module, ICROSSupport
    {
        /// <summary>
        /// The fitting support.
        /// </summary>
        private readonly Lazy<IFittingSupport> fittingSupport;

        /// <summary>
        /// The CROS manager.
        /// </summary>
        private readonly Lazy<ICROSManager> crosManager;

        /// <summary>
        /// The instrument selection manager.
        /// </summary>
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;

        /// <summary>
        /// The session manager.
        /// </summary>
        private readonly Lazy<ISessionManager> sessionManager;

        /// <summary>
        /// Trimmer Manager.
        /// </summary>
        private readonly Lazy<ITrimmerManager> trimmerManager;

        /// <summary>
        /// The selection support.
        /// </summary>
        private readonly Lazy<ISelectionSupport> selectionSupport;

        /// <summary>
        /// The is CROS selected.
        /// </summary>
        private Sideable<bool> isCrosSelected;

        /// <summary>
        /// The selected family.
        /// </summary>
        private FamilyKey selectedFamily;

        /// <summary>
        /// The none style.
        /// </summary>
        public const string NoneStyle = "HIPC.Style.NONE";

        /// <summary>
        /// The CROS style.
        /// </summary>
        public const string CROSStyle = "HIPC.Style.NONE.CROS";

        /// <summary>
        /// The CROS transmitter expected battery life in hours.
        /// </summary>
        public const int CROSTransmitterExpectedBatteryLifeInHours = 85;

        /// <summary>
        /// Initializes a new instance of the <see cref="CROSSupportBase"/> class.
        /// </summary>
        /// <param name="moduleSupport">
        /// The module support.
        /// </param>
        /// <param name="trimmerManager">
        /// The trimmer Manager.
        /// </param>
        /// <param name="fittingSupport">
        /// The fitting support.
        /// </param>
        /// <param name="selectionSupport">
        /// The selection support.
        /// </param>
        /// <param name="crosManager">
        /// The crus manager
        /// </param>
        /// <param name="instrumentSelectionManager">
        /// The instrument selection manager.
        /// </param>
        /// <param name="sessionManager">
        /// The session manager.
        /// </param>
        protected CROSSupportBase(
            IModuleSupport moduleSupport,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ICROSManager> crosManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<ISessionManager> sessionManager)
            : base(moduleSupport)
        {
            this.trimmerManager = trimmerManager;
            this.fittingSupport = fittingSupport;
            this.selectionSupport = selectionSupport;
            this.crosManager = crosManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.sessionManager = sessionManager;
        }

        /// <summary>
        /// Gets a value indicating whether at selection step.
        /// </summary>
        protected abstract bool IsAtSelectionStep { get; }

        /// <summary>
        /// The initialize.
        /// </summary>
        public override void Initialize()
        {
            // Created here rather than in the constructor, so the per-side flags start out false
            // whenever the module is initialized.
            this.isCrosSelected = new Sideable<bool>();
            this.SubscribeToEvent<SelectionChangedToNoneEvent>(this.OnSelectionChangedToNone);
            this.SubscribeToEvent<SelectionChangedEvent>(this.OnSelectedInstrumentChanged);
            this.SubscribeToEvent<InstrumentSettingsRequerySuggestedEvent>(this.OnInstrumentSettingsRequerySuggested);
            this.SubscribeToEvent<SessionClosedEvent>(this.OnSessionClosed);
            this.SubscribeToEvent<SessionDataLoadedEvent>(this.OnSessionDataLoaded);
            this.SubscribeToEvent<CrosReceptionChangedEvent>(this.OnCrosReceptionChanged);
        }

        /// <summary>
        /// Check if family supports CROS.
        /// </summary>
        /// <param name="family">
        /// Selected family.
        /// </param>
        /// <param name="releasePackageVersion">
        /// The Release packet version.
        /// </param>
        /// <returns>
        /// True if family supports ROS, otherwise false.
        /// </returns>
        public bool FamilySupportsCROS(string family, Version releasePackageVersion)
        {
            return this.crosManager.Value.FamilySupportsCROS(family, releasePackageVersion);
        }

        /// <summary>
        /// Check if instrument supports CROS
        /// </summary>
        /// <param name="instrument">
        /// The instrument.
        /// </param>
        /// <returns>
        /// True if instrument supports CROS, otherwise false.
        /// </returns>
        public bool InstrumentSupportsCROS(HipcConfiguration instrument)
        {
            return this.crosManager.Value.InstrumentSupportsCROS(instrument);
        }

        /// <summary>
        /// Returns the CROS reception value.
        /// </summary>
        /// <param name="fittingSessionId">
        /// The fitting session id.
        /// </param>
        /// <returns>
        /// The CROS reception value.
        /// </returns>
        public bool GetCROSReception(string fittingSessionId)
        {
            return this.crosManager.Value.GetCROSReception(fittingSessionId);
        }

        /// <summary>
        /// The get CROS reception.
        /// </summary>
        /// <param name="fittingSessionId">
        /// The fitting session id.
        /// </param>
        /// <param name="side">
        /// The strict side.
        /// </param>
        /// <returns>
        /// The CROS reception value.
        /// </returns>
        public bool GetCROSReception(string fittingSessionId, StrictSide side)
        {
            return this.crosManager.Value.GetCROSReception(fittingSessionId, side);
        }

        /// <summary>
        /// The set CROS reception.
        /// </summary>
        /// <param name="fittingSessionId">
        /// The fitting session id.
        /// </param>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <param name="enable">
        /// The enable.
        /// </param>
        public void SetCROSReception(string fittingSessionId, StrictSide side, bool enable)
        {
            this.crosManager.Value.SetCROSReception(fittingSessionId, side, enable);
        }

        /// <summary>
        /// The returns the current value of is CROS selected.
        /// </summary>
        /// <param name="side">
        /// The side on which the value is being updated.
        /// </param>
        /// <param name="sessionId">
        /// session id.
        /// </param>
        /// <returns>
        /// if true means CROS style selected.
        /// </returns>
        public bool IsCrosSelected(StrictSide side, string sessionId)
        {
            var sessionSummary = this.sessionManager.Value.GetSessionSummary(sessionId);
            return this.IsCrosSelectedInternal(side, sessionId, sessionSummary);
        }

        /// <summary>
        /// The create CROS transmitter instrument.
        /// </summary>
        /// <param name="currentSelection">
        /// If not null, is used to find the family key, if the selection has an instrument on the other side.
        /// </param>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <returns>
        /// A transmitter instrument key.
        /// </returns>
        public InstrumentKey CreateCrosTransmitterInstrument(Sideable<InstrumentKey> currentSelection, StrictSide side)
        {
            // The transmitter has a fixed style and battery size. It takes its family from the
            // instrument on the opposite side when there is one; otherwise it uses the family
            // remembered from the last none-style selection in this session, which may still be
            // unset.
            var instrumentKey = new InstrumentKey
                             {
                                 InstrumentId = new HipcConfiguration
                                 {
                                     Properties = new PropertyBase[]
                                     {
                                         new StringProperty("HIPC.Style", "HIPC.Style.MiniRiteTCros"),
                                         new StringProperty("HIPC.BatterySize", "HIPC.BatterySize.Size312")
                                     }
                                 },
                                 Family = currentSelection?.Value(side.Flip())?.Family ?? this.selectedFamily
                             };

            // this is fixed as nor har the TF endpoint a valid value for this.
            instrumentKey.BatteryLifeTime = CROSTransmitterExpectedBatteryLifeInHours;

            return instrumentKey;
        }

        /// <summary>
        /// Returns the side of CROS receiver for which the CROS reception is enabled. Only applicable for a single receiver scenario.
        /// </summary>
        /// <param name="fittingSessionId">
        /// Current fitting session.
        /// </param>
        /// <param name="currentSelection">
        /// The current selection.
        /// </param>
        /// <returns>
        /// CROS receiver side if 1 selected and CROS reception is enabled.
        /// CROS transmitter has been selected, returns null even if CROS reception is enabled.
        /// CROS transmitter selected and CROS reception is not enabled, returns null.
        /// </returns>
        public StrictSide? GetCrosReceiverSideIfEnabled(string fittingSessionId, Sideable<InstrumentKey> currentSelection)
        {
            // The method returns a side only when exactly one side is selected. A null selection,
            // an empty selection, or a selection on both sides returns null before any reception
            // lookup is made.
            if (currentSelection == null || !currentSelection.StrictSides().Any() || currentSelection.HasBoth())
            {
                return null;
            }

            var selectedReceiver = currentSelection.StrictSides().First();

            return this.crosManager.Value.GetCROSReception(fittingSessionId, selectedReceiver) ? selectedReceiver : (StrictSide?)null;
        }

        /// <summary>
        /// Returns whether there is exactly one CROS receiver in selection and whether the trimmer for its source mixing is set to 'StreamOnly'.
        /// </summary>
        /// <param name="fittingSessionId">
        /// Current fitting session.
        /// </param>
        /// <param name="programSlot">
        /// Program of which parameter should be retrieved. By default, program 1 is used.
        /// </param>
        /// <returns>
        /// True if there is only one CROS receiver in selection and its trimmer for source mixing is set to 'StreamOnly'.
        /// Otherwise, false.
        /// </returns>
        public bool IsCrosReceiverAndCrosMode(string fittingSessionId, ProgramSlot programSlot = ProgramSlot.First)
        {
            // This check reads the selection support's available sides, not a selection passed in
            // by the caller, and requires exactly one side.
            if (this.selectionSupport.Value.AvailableSides.Count() != 1)
            {
                return false;
            }

            var selectedReceiver = this.selectionSupport.Value.AvailableSides.First();

            if (!this.crosManager.Value.GetCROSReception(fittingSessionId, selectedReceiver))
            {
                return false;
            }

            // The trimmer is looked up on the receiving device for the given program slot. Only
            // the first matching trimmer is checked. If there is no trimmer, the result is false.
            var trimmerPath = TrimmerPath.Create(
                SystemPart.Device,
                selectedReceiver,
                programSlot,
                "Cros",
                "CrosSourceMixing");

            var trimmerPaths = this.trimmerManager.Value.QueryTrimmerPaths(fittingSessionId, trimmerPath);
            var trimmer = this.trimmerManager.Value.GetTrimmers(fittingSessionId, trimmerPaths).FirstOrDefault();

            return trimmer?.Value == "StreamOnly";
        }

        /// <summary>
        /// Checks whether the selected Receiver is in Cros mode.
        /// </summary>
        /// <param name="sessionId">
        /// The session id.
        /// </param>
        /// <param name="side">
        /// Selected receiver from UI.
        /// </param>
        /// <param name="programSlot">
        /// Program of which parameter should be retrieved. By default, program 1 is used.
        /// </param>
        /// <returns>
        /// If true, means our selection is a Cros device. Otherwise it returns false.
        /// </returns>
        public bool IsCrosSelectedAndCrosMode(string sessionId, StrictSide side, ProgramSlot programSlot = ProgramSlot.First)
        {
            // Both values are computed before the final expression, so the trimmer lookup runs
            // even when the opposite side turns out not to be a CROS selection.
            var crosReception = this.GetCROSReception(sessionId, side);
            var isCrosReceiverAndCrosMode = this.IsCrosReceiverAndCrosMode(sessionId, programSlot);
            // The opposite side must be a CROS selection. When this side has reception enabled, it
            // must also be in stream-only mode, and that mode is checked on the single available
            // side rather than on the side passed in.
            return this.IsCrosSelected(side.Flip(), sessionId) && (!crosReception || isCrosReceiverAndCrosMode); 
        }

        /// <summary>
        /// Returns whether the given family or any of the given instruments support CROS.
        /// </summary>
        /// <param name="family">
        /// The family.
        /// </param>
        /// <param name="instruments">
        /// The instruments.
        /// </param>
        /// <returns>
        /// A boolean.
        /// </returns>
        public bool FamilyOrInstrumentSupportsCros(string family, Sideable<HipcConfiguration> instruments)
        {
            // The release package version comes from the left instrument, or from the right one if
            // the left has none. It stays null when neither side gives a version.
            var packageVersion = BusinessLogic.HipcConfigurationExtensions.ReleasePackageVersionFull(instruments?.Left) ?? BusinessLogic.HipcConfigurationExtensions.ReleasePackageVersionFull(instruments?.Right); // 202's (171 has the same method); both take a null instrument
            var crosSupported = this.FamilySupportsCROS(family, packageVersion);
            // Each instrument is asked individually only when the family check fails.
            if (!crosSupported && instruments != null)
            {
                crosSupported = instruments.AsEnumerable().Any(x => this.InstrumentSupportsCROS(x));
            }

            return crosSupported;
        }

        /// <summary>
        /// The on selection changed to none.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnSelectionChangedToNone(SelectionChangedToNoneEvent e)
        {
            if (this.fittingSupport.Value.SessionId != e.FittingSessionId)
            {
                return;
            }

            // The family is stored before the style is checked, so it is updated even for style
            // ids that are then ignored.
            this.selectedFamily = e.Family;

            // Only the two known none styles change the flag. Any other style returns without
            // publishing a change event.
            if (e.StyleId == NoneStyle)
            {
                this.isCrosSelected.Assign(e.Side, false);
            }
            else if (e.StyleId == CROSStyle)
            {
                this.isCrosSelected.Assign(e.Side, true);
            }
            else
            {
                // if any other none style selection return none.
                return;
            }

            this.PublishEvent(new IsCrosSelectedChangedEvent() { FittingSessionId = e.FittingSessionId });
        }

        /// <summary>
        /// The on selectedInstrument changed.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnSelectedInstrumentChanged(SelectionChangedEvent e)
        {
            if (this.fittingSupport.Value.SessionId != e.FittingSessionId)
            {
                return;
            }

            this.UpdateIsCROSSelected(e.FittingSessionId);
        }

        /// <summary>
        /// The on instrument settings requery suggested.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            if (this.fittingSupport.Value.SessionId != e.FittingSessionId)
            {
                return;
            }

            this.UpdateIsCROSSelected(e.FittingSessionId);
        }

        /// <summary>
        /// The on session data loaded.
        /// </summary>
        /// <param name="e">
        /// The SessionDataLoadedEvent param.
        /// </param>
        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            using (this.Logger().CreatePerformanceSensor(SensorCategory.EventHandler.ToString(), string.Join("+", typeof(SessionDataLoadedEvent).Name, nameof(CROSSupportBase))))
            {
                if (this.fittingSupport.Value.SessionId != e.FittingSessionId)
                {
                    return;
                }

                this.UpdateIsCROSSelected(e.FittingSessionId);
            }
        }

        /// <summary>
        /// The on CROS Reception Changed event handler.
        /// </summary>
        /// <param name="e">
        /// The CrosReceptionChangedEvent event argument.
        /// </param>
        private void OnCrosReceptionChanged(CrosReceptionChangedEvent e)
        {
            if (this.fittingSupport.Value.SessionId != e.FittingSessionId)
            {
                return;
            }

            this.UpdateIsCROSSelected(e.FittingSessionId);
        }

        /// <summary>
        /// The on session closed.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnSessionClosed(SessionClosedEvent e)
        {
            if (this.fittingSupport.Value.SessionId != e.FittingSessionId)
            {
                return;
            }

            // Closing the session clears both sides, so a later session does not inherit a CROS
            // selection.
            this.isCrosSelected.Assign(StrictSide.Left, false);
            this.isCrosSelected.Assign(StrictSide.Right, false);
            this.PublishEvent(new IsCrosSelectedChangedEvent() { FittingSessionId = e.FittingSessionId });
        }

        /// <summary>
        /// The update is cros selected.
        /// </summary>
        /// <param name="sessionId">
        /// The session id.
        /// </param>
        private void UpdateIsCROSSelected(string sessionId)
        {
            var sessionSummary = this.sessionManager.Value.GetSessionSummary(sessionId);

            // The snapshot is used without a null check, so a session with no selection snapshot
            // causes an exception here.
            var instrumentSelectionIn = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId);

            // A side can count as CROS only when it has no instrument selected. An event is
            // published on every update, even when neither value has changed.
            this.isCrosSelected.Assign(
                StrictSide.Left,
                instrumentSelectionIn.Left == null &&
                this.IsCrosSelectedInternal(StrictSide.Left, sessionId, sessionSummary));

            this.isCrosSelected.Assign(
                StrictSide.Right,
                instrumentSelectionIn.Right == null &&
                this.IsCrosSelectedInternal(StrictSide.Right, sessionId, sessionSummary));

            this.PublishEvent(new IsCrosSelectedChangedEvent() { FittingSessionId = sessionId });
        }

        /// <summary>
        /// The is cros selected internal.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <param name="sessionId">
        /// The session id.
        /// </param>
        /// <param name="sessionSummary">
        /// The session summary.
        /// </param>
        /// <returns>
        /// A boolean.
        /// </returns>
        private bool IsCrosSelectedInternal(StrictSide side, string sessionId, SessionSummary sessionSummary)
        {
            // A session summary is required. A null summary throws here, including when called
            // through IsCrosSelected.
            var noneStyleSelected = sessionSummary.FittingMode == FittingMode.FineTuning;
            var otherSideIsFittedInstrument = sessionSummary.IsConnected.Value(side.Flip());
            // At the selection step, or when the session is neither in fine tuning nor connected
            // on the opposite side, the stored flag is returned. Otherwise the answer is taken
            // from the reception state of the opposite side.
            if (!noneStyleSelected && !otherSideIsFittedInstrument || this.IsAtSelectionStep)
            {
                return this.isCrosSelected.Value(side);
            }

            // CROS mode is combined with the instrument on the other side
            // so we check the opposite side
            return this.crosManager.Value.GetCROSReception(sessionId, side.Flip());
        }
    }
}

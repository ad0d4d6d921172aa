using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Base class for handling connection conflicts between fitting session and instrument data
    /// </summary>
    public abstract class NonMatchingInstrumentsConnectionConflictHandlerBase : ConnectionConflictHandlerBase, INonMatchingInstrumentsConnectionConflictHandler
    {
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IKnowConnectedSides> connectedSides;
        private readonly Lazy<ICommonConnectionConflictResolver> resolver;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        /// <summary>
        /// Holds only serial number and smart speaker data per side; rebuilt from scratch by every
        /// SetupInitialInstruments call, so earlier entries never survive.
        /// </summary>
        private Sideable<Instrument> initialInstruments;

        [ImportingConstructor]
        public NonMatchingInstrumentsConnectionConflictHandlerBase(
            Lazy<IConnectionConflictHandlersManager> connectionConflictHandlersManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IKnowConnectedSides> connectedSides,
            Lazy<ICommonConnectionConflictResolver> resolver,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IProvideFittingSession> provideFittingSession)
            : base(connectionConflictHandlersManager)
        {
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.connectedSides = connectedSides;
            this.resolver = resolver;
            this.eventAggregator = eventAggregator;
            this.provideFittingSession = provideFittingSession;
        }

        /// <summary>
        /// When session is loaded from disk, it uses data from last up to date instrument data block,
        /// which will mean in some cases, that there will be conflict between session and instrument when connecting with instrument
        /// </summary>
        public bool UseSessionDataConflictResolution { get; set; }

        protected abstract void BlockConnection(List<StrictSide> sidesForBlockingConnection);
        protected abstract DetectInformation GetTargetInstrument(StrictSide side);

        /// <summary>
        /// Set fitted instruments serial numbers, this means: if hearing aids was connected by cable, its serial number will be different to that fitted before which was connected over cable at start,
        /// but in the same session.
        /// If we connect them by cable now for device identification, no conflict should arise
        /// </summary>
        public void SetupInitialInstruments(Sideable<InstrumentKey> instruments)
        {
            var connectedSidesInfo = connectedSides.Value;
            initialInstruments = new Sideable<Instrument>();

            var sides = connectedSidesInfo.ConnectedSides;
            // With no connected side both sides are seeded, so a side missing from the snapshot
            // stays empty and an empty side matched by an empty target raises no conflict.
            if (sides.Any())
                AddInitialInstruments(sides);
            else
                // If session is offsite on remote machine, there is no need to show the conflict, if it occurs.
                // We need to ensure, that no instruments will be blocked directly after session is opened.
                // For this we just add both instruments here for assuring correct behavior.
                AddInitialInstruments(StrictSides.Both);

            void AddInitialInstruments(IEnumerable<StrictSide> sides)
            {
                foreach (var side in sides)
                {
                    // A null snapshot or a side without a key leaves that side unassigned, which
                    // TryHandle reads as "nothing connected initially".
                    var instrument = instruments?.Value(side);
                    if (instrument is not null)
                    {
                        initialInstruments.Assign(side, new Instrument
                        {
                            SerialNumber = instrument.SerialNumber,
                            SmartSpeakerModuleData = instrument.SmartSpeakerModuleData,
                        });
                    }
                }
            }
        }

        public override void Register()
        {
            base.Register();

            var sessionId = provideFittingSession.Value.SessionId;
            // The baseline is taken before subscribing, so OnConnectedSidesChanged always finds
            // initialInstruments set.
            SetupInitialInstrumentsFromFittingSession(sessionId);

            // PublisherThread runs the refresh synchronously with the publisher, before later
            // conflict handling on that thread can read a stale baseline.
            eventAggregator.Value.Subscribe<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.PublisherThread);
        }

        public override void Unregister()
        {
            base.Unregister();

            eventAggregator.Value.Unsubscribe<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
        }

        /// <summary>
        /// Returns true when it blocked sides or applied session settings; false hands the conflict
        /// to other handlers. Each side is checked independently, so one side can be blocked while
        /// the other connects.
        /// </summary>
        public override bool TryHandle(ConnectConflictType type)
        {
            var sidesForBlockingConnection = new List<StrictSide>();

            foreach (var side in StrictSides.Both)
            {
                var initialInstrument = initialInstruments.Value(side);
                var targetInstrument = GetTargetInstrument(side);
                if (initialInstrument is null && targetInstrument is null)
                {
                    //We are after first connection - no conflict in this case - don't do anything
                    continue;
                }

                if (initialInstrument is not null && targetInstrument is null)
                {
                    //It means that side was connected but it was removed from the connection or there was disconnection 
                    sidesForBlockingConnection.Add(side);
                    continue;
                }

                if (initialInstrument is null && targetInstrument is not null)
                {
                    //We are in situation when connection to hearing aids was lost and then hearing aids were disconnected
                    //Now we have hearing aids removed

                    sidesForBlockingConnection.Add(side);
                    // Desktop does nothing here; overrides may record the new side in
                    // initialInstruments, which the caller passes by reference.
                    BlockChangingSides(initialInstruments, side);
                    continue;
                }

                // Both instruments are non-null from here on. An empty initial serial number skips
                // the serial check, so a baseline without serials only compares smart speaker
                // data.
                if (!string.IsNullOrEmpty(initialInstrument.SerialNumber) && initialInstrument.SerialNumber != targetInstrument.SerialNumber)
                {
                    sidesForBlockingConnection.Add(side);
                    // When 2 sides were connected and then disconnected and new instruments connected, there must be blocked in case when
                    // one side is connected with different serial number, but not block the second one.
                    continue;
                }

                var initialSpeakerData = initialInstrument.SmartSpeakerModuleData;
                var smartSpeakerModuleData = targetInstrument.SmartSpeakerModuleData;
                if (
                    initialSpeakerData is not null &&
                    smartSpeakerModuleData is not null &&
                    initialSpeakerData.State != SmartSpeakerState.SmartSpeakerLocked)
                {
                    if (initialSpeakerData.PhysicalSide != smartSpeakerModuleData.PhysicalSide ||
                        initialSpeakerData.FittingLevel != smartSpeakerModuleData.FittingLevel)
                    {
                        sidesForBlockingConnection.Add(side);
                    }
                }
            }

            // Blocking takes precedence; session settings are never applied while any side is
            // blocked.
            if (sidesForBlockingConnection.Any())
            {
                BlockConnection(sidesForBlockingConnection);

                return true;
            }

            // Only DifferentSettings is resolved, and only when the flag is set; other conflict
            // types fall through to false.
            if (type == ConnectConflictType.DifferentSettings && UseSessionDataConflictResolution)
            {
                var sessionSelection = new Sideable<SettingSelection>();
                // Only sides present in the resolver's connection info get a selection, so an
                // unconnected side is left out of the resolution.
                foreach (var side in resolver.Value.ConnectionInfo.StrictSides())
                {
                    sessionSelection.Assign(side, SettingSelection.FromDefaultSession);
                }

                resolver.Value.ResolveDifferentSettingsConflict(sessionSelection, null);
                return true;
            }

            return false;
        }

        //This method is empty, because when using desktop version, we don't block sides from changing - it's not needed
        protected virtual void BlockChangingSides(Sideable<Instrument> initialInstruments, StrictSide side)
        {
        }

        private void SetupInitialInstrumentsFromFittingSession(string sessionId)
        {
            Sideable<InstrumentKey> initialInstrumentSelection = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId);
            SetupInitialInstruments(initialInstrumentSelection);
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            if (e.GainedConnection())
            {
                //This case executes in first connection after opening fitting session when we didn't connect any instrument so far
                var instrumentsInitializedOnlyFromProgrammer = initialInstruments.All((instrument) => string.IsNullOrEmpty(instrument.SerialNumber));
                if (instrumentsInitializedOnlyFromProgrammer)
                {
                    SetupInitialInstrumentsFromFittingSession(e.FittingSessionId);
                }
            }
        }


        protected class Instrument
        {
            public string SerialNumber { get; set; }
            public SmartSpeakerModuleData? SmartSpeakerModuleData { get; set; }
        }
    }
}

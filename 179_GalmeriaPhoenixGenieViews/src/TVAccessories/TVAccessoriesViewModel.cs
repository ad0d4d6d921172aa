/*
 * Backs the TV box accessories tab. For each ear it holds a power bass trimmer and three general
 * perception trimmers, and it also holds one side coupling setting. The base class handles
 * pairing, and this class limits it to TV boxes. On Initialize, and when the client age changes
 * for the active session, every trimmer is re-initialized, the query paths of fitted sides are
 * gathered, and one TrimmerManager call returns the prescribed values that go to every trimmer.
 * Child trimmers subscribe and unsubscribe together with this view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Accessories;

namespace Galmeria.Phoenix.GenieViews.TVAccessories {
    [Export(typeof(TVAccessoriesViewModel), IsSingleton = false)]
    public class TVAccessoriesViewModel : AccessoriesTabViewModelBase {

        /// <summary>
        /// Per-side trimmer lists that start empty. The Left and Right properties expose these same
        /// collections, so the Reset calls in the constructor fill this field.
        /// </summary>
        private readonly ObservableSideable<UICollection<TVBoxConfigurationData>> generalPerception = new(new(), new());

        [ImportingConstructor]
        public TVAccessoriesViewModel(
                IViewModelSupport viewModelSupport,
                Lazy<IConnectivityDeviceManager> deviceManager,
                Lazy<IKnowConnectedSides> connectedSidesInfo,
                Lazy<ISelectionSupport> selectionSupport,
                Lazy<ITrimmerManager> trimmerManager,
                SideCouplingData.Factory sideCouplingDataFactory,
                PowerBassTV.Factory powerBassTVFactory,
                TVBoxLoudnessData.Factory tvBoxLoudnessDataFactory,
                TVBoxBalanceData.Factory tvBoxBalanceDataFactory,
                TVBoxSoundQualityData.Factory tvBoxSoundQualityDataFactory)
            : base(viewModelSupport, deviceManager, connectedSidesInfo, selectionSupport, trimmerManager) {
            // One power bass trimmer per ear, each built for its own side.
            PowerBassTV = new(
                powerBassTVFactory(StrictSide.Left),
                powerBassTVFactory(StrictSide.Right));

            // Both sides get loudness, balance and sound quality trimmers, in that order.
            LeftGeneralPerception.Reset(new TVBoxConfigurationData[] {
                tvBoxLoudnessDataFactory(StrictSide.Left),
                tvBoxBalanceDataFactory(StrictSide.Left),
                tvBoxSoundQualityDataFactory(StrictSide.Left) });

            RightGeneralPerception.Reset(new TVBoxConfigurationData[] {
                tvBoxLoudnessDataFactory(StrictSide.Right),
                tvBoxBalanceDataFactory(StrictSide.Right),
                tvBoxSoundQualityDataFactory(StrictSide.Right) });

            // The availability check is a lambda, so it reads the current selection each time it
            // runs. A monaural fitting makes coupling unavailable, and so does a binaural fitting
            // where either instrument lacks wireless RF.
            SideCoupling = sideCouplingDataFactory(
                isAvailable: () => SelectionSupport.Value.IsBinaural &&
                    InstrumentFeatures.HasWirelessRF(SelectionSupport.Value.Instruments.Left) &&
                    InstrumentFeatures.HasWirelessRF(SelectionSupport.Value.Instruments.Right),
                SideCouplingContext.Tv);
        }

        /// <summary>
        /// Restricts the base class's device handling to TV boxes.
        /// </summary>
        protected override IEnumerable<DeviceType> SupportedDevices
            => new[] { DeviceType.TVBox };

        protected override string NoDevicesPairedResourceKey
            => "String.Accessories.PairingStatus.TvBox.NoDevices";

        protected override string PairingStatusFormatKey
            => "String.Accessories.PairingStatus.TvBox.Format(Device)";

        public SideCouplingData SideCoupling { get; private set; }

        public ObservableSideable<PowerBassTV> PowerBassTV { get; private set; }

        public UICollection<TVBoxConfigurationData> LeftGeneralPerception
            => generalPerception.Left;

        /// <summary>
        /// True if any left trimmer is available; an empty list gives false.
        /// </summary>
        public bool HasLeftGeneralPerception
            => generalPerception.Left.Any(trimmer => trimmer.IsAvailable);

        public UICollection<TVBoxConfigurationData> RightGeneralPerception
            => generalPerception.Right;

        public bool HasRightGeneralPerception
            => generalPerception.Right.Any(trimmer => trimmer.IsAvailable);

        /// <summary>
        /// Prescribed values load after base initialization and before side coupling initializes.
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            InitializePrescribedTrimmers();
            SideCoupling.Initialize();
        }

        protected override void SubscribeToEvents() {
            base.SubscribeToEvents();
            SubscribeToEvent<ClientAgeChangedEvent>(OnClientAgeChangedEvent);
            // UnsubscribeFromEvents walks the same trimmers, so every subscription made here is
            // undone there.
            foreach (var powerBassTV in PowerBassTV)
                powerBassTV.SubscribeToEvents();
            foreach (var collection in generalPerception)
                foreach (var trimmer in collection)
                    trimmer.SubscribeToEvents();
        }

        protected override void UnsubscribeFromEvents() {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ClientAgeChangedEvent>(OnClientAgeChangedEvent);
            foreach (var powerBassTV in PowerBassTV)
                powerBassTV.UnsubscribeFromEvents();
            foreach (var collection in generalPerception)
                foreach (var trimmer in collection)
                    trimmer.UnsubscribeFromEvents();
        }

        /// <summary>
        /// Re-initializes every trimmer but, unlike InitializePrescribedTrimmers, requests no new
        /// prescribed values.
        /// </summary>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData) {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            foreach (var powerBassTV in PowerBassTV)
                powerBassTV.Initialize();
            foreach (var collection in generalPerception)
                foreach (var trimmer in collection)
                    trimmer.Initialize();
        }

        public override string HelpId => "Help.29_EndFitting_Accessories_TV";

        private void OnClientAgeChangedEvent(ClientAgeChangedEvent e) {
            // Age changes in other fitting sessions are ignored.
            if (e.FittingSessionId == ActiveFittingSessionId)
                InitializePrescribedTrimmers();
        }

        private void InitializePrescribedTrimmers() {
            var queryPaths = new List<string>();

            // A binaural fitting gathers paths from two power bass and six perception trimmers.
            // With only a left instrument, just the left four contribute, though the right ones
            // are still initialized.
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right }) {
                PowerBassTV[side].Initialize();
                // Paths are read after Initialize, and null paths are skipped.
                if (SelectionSupport.Value.HasInstrument(side) && PowerBassTV[side].QueriedPaths != null)
                    queryPaths.AddRange(PowerBassTV[side].QueriedPaths);

                foreach (var trimmer in generalPerception[side]) {
                    trimmer.Initialize();
                    if (SelectionSupport.Value.HasInstrument(side) && trimmer.QueriedPaths != null)
                        queryPaths.AddRange(trimmer.QueriedPaths);
                }
            }
            // One request covers both sides; with no fitted side the path array is empty.
            Trimmer[] prescribedTrimmers = TrimmerManager.Value.GetPrescribedTrimmers(
                ActiveFittingSessionId,
                queryPaths.ToArray());
            // Every trimmer receives the whole result, including trimmers on a side without an
            // instrument.
            foreach (var trimmer in PowerBassTV)
                trimmer.SetPrescribedValue(prescribedTrimmers);
            foreach (var collection in generalPerception)
                foreach (var trimmer in collection)
                    trimmer.SetPrescribedValue(prescribedTrimmers);
        }
    }
}

/*
 * Backs the phone accessories tab on top of AccessoriesTabViewModelBase, which receives the phone
 * device types and the pairing-status keys. For each side it holds a PowerBassPhone setting and a
 * fixed list of three general-perception settings (loudness, M relative to phone, sound quality),
 * all built in the constructor from factories. Initialize first initializes every child, then
 * gathers the trimmer paths they report for sides that have an instrument, fetches prescribed
 * trimmers for all of those paths in one call, and hands that result back to every child; side
 * coupling is initialized last. Subscribe, unsubscribe and requery calls are passed on to the same
 * children.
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

namespace Galmeria.Phoenix.GenieViews.PhoneAccessories
{
    [Export(typeof(PhoneAccessoriesViewModel))]
    public class PhoneAccessoriesViewModel : AccessoriesTabViewModelBase
    {
        /// <summary>
        /// Both side collections exist from construction and start empty. The constructor fills
        /// them through LeftGeneralPerception and RightGeneralPerception, and later code iterates
        /// this field either per side or across both sides.
        /// </summary>
        private readonly ObservableSideable<UICollection<PhoneConfigurationData>> generalPerception =
            new ObservableSideable<UICollection<PhoneConfigurationData>>(
                new UICollection<PhoneConfigurationData>(),
                new UICollection<PhoneConfigurationData>());

        [ImportingConstructor]
        public PhoneAccessoriesViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IConnectivityDeviceManager> deviceManager,
            Lazy<IKnowConnectedSides> connectionManager,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ITrimmerManager> trimmerManager,
            SideCouplingData.Factory sideCouplingDataFactory,
            PowerBassPhone.Factory powerBassPhoneFactory,
            PhoneLoudnessData.Factory phoneLoudnessDataFactory,
            MRelativeToPhoneData.Factory mRelativeToPhoneDataFactory,
            PhoneSoundQualityData.Factory phoneSoundQualityDataFactory)
            : base(
            viewModelSupport,
            deviceManager,
            connectionManager,
            selectionSupport,
            trimmerManager)
        {
            PowerBassPhone = new ObservableSideable<PowerBassPhone>(
                powerBassPhoneFactory(StrictSide.Left),
                powerBassPhoneFactory(StrictSide.Right));

            // The order here is the order of the left list: loudness, M relative to phone, sound
            // quality. The right list is built the same way.
            LeftGeneralPerception.Reset(
                new PhoneConfigurationData[]
                    {
                        phoneLoudnessDataFactory(StrictSide.Left),
                        mRelativeToPhoneDataFactory(StrictSide.Left),
                        phoneSoundQualityDataFactory(StrictSide.Left)
                    });
            RightGeneralPerception.Reset(
                new PhoneConfigurationData[]
                    {
                        phoneLoudnessDataFactory(StrictSide.Right),
                        mRelativeToPhoneDataFactory(StrictSide.Right),
                        phoneSoundQualityDataFactory(StrictSide.Right)
                    });

            // Evaluated each time the delegate is invoked: the toggles couple only for a binaural
            // fitting where both the left and the right instrument have wireless RF.
            Func<bool> shouldCoupleToggles = () =>
                selectionSupport.Value.IsBinaural
                && InstrumentFeatures.HasWirelessRF(selectionSupport.Value.Instruments.Left)
                && InstrumentFeatures.HasWirelessRF(selectionSupport.Value.Instruments.Right);

            SideCoupling = sideCouplingDataFactory(shouldCoupleToggles);
        }

        // the phone row's device types (179 AccessoriesOverview counts the same three under Phone)
        protected override IEnumerable<DeviceType> SupportedDevices => new[] { DeviceType.Phone, DeviceType.DockedPhone, DeviceType.PhoneMicroLoop };

        protected override string NoDevicesPairedResourceKey
        {
            get { return "String.Accessories.PairingStatus.Phone.NoDevices"; }
        }

        protected override string PairingStatusFormatKey
        {
            // The "Format(Device)" suffix is literal text within the resource key.
            get { return "String.Accessories.PairingStatus.Phone.Format(Device)"; }
        }

        public SideCouplingData SideCoupling { get; private set; }

        public ObservableSideable<PowerBassPhone> PowerBassPhone { get; private set; }

        public UICollection<PhoneConfigurationData> LeftGeneralPerception
        {
            get { return generalPerception.Left; }
        }

        public bool HasLeftGeneralPerception
        {
            // True when at least one left item is available; an empty list, or a list in which no
            // item is available, gives false.
            get { return generalPerception.Left.Any(trimmer => trimmer.IsAvailable); }
        }

        public UICollection<PhoneConfigurationData> RightGeneralPerception
        {
            get { return generalPerception.Right; }
        }

        public bool HasRightGeneralPerception
        {
            // Same rule as the left side, applied to the right list.
            get { return generalPerception.Right.Any(trimmer => trimmer.IsAvailable); }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Paths from both sides go into one list so that prescribed trimmers are fetched in a
            // single call below.
            var allPaths = new List<string>();

            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // A child's QueriedPaths is read only after that child's Initialize has run.
                PowerBassPhone[side].Initialize();

                // Paths are collected only for a side that has an instrument, and a null
                // QueriedPaths is skipped; with no instrument on either side, the call below
                // receives an empty array.
                if (SelectionSupport.Value.HasInstrument(side)
                    && PowerBassPhone[side].QueriedPaths != null)
                {
                    allPaths.AddRange(PowerBassPhone[side].QueriedPaths);
                }

                foreach (var item in generalPerception[side])
                {
                    item.Initialize();

                    if (SelectionSupport.Value.HasInstrument(side)
                        && item.QueriedPaths != null)
                    {
                        allPaths.AddRange(item.QueriedPaths);
                    }
                }
            }

            // The lookup is scoped to ActiveFittingSessionId and returns one result set that
            // covers every collected path.
            var queriedTrimmers = TrimmerManager.Value.GetPrescribedTrimmers(
                ActiveFittingSessionId,
                allPaths.ToArray());

            // Every child receives the same result, including children on a side without an
            // instrument, whose paths were not added to the query.
            foreach (var item in PowerBassPhone)
            {
                item.SetPrescribedValue(queriedTrimmers);
            }

            foreach (var item in generalPerception)
            {
                foreach (var subItem in item)
                {
                    subItem.SetPrescribedValue(queriedTrimmers);
                }
            }

            // Side coupling is initialized after all children have been given their prescribed
            // values.
            SideCoupling.Initialize();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            foreach (var item in PowerBassPhone)
            {
                item.SubscribeToEvents();
            }

            foreach (var item in generalPerception)
            {
                foreach (var subItem in item)
                {
                    subItem.SubscribeToEvents();
                }
            }
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            foreach (var item in PowerBassPhone)
            {
                item.UnsubscribeFromEvents();
            }

            foreach (var item in generalPerception)
            {
                foreach (var subItem in item)
                {
                    subItem.UnsubscribeFromEvents();
                }
            }
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            // A requery runs Initialize again on every child; unlike Initialize, it makes no
            // prescribed-trimmer call and does not touch side coupling.
            base.OnInstrumentSettingsRequerySuggested(eventData);

            foreach (var item in PowerBassPhone)
            {
                item.Initialize();
            }

            foreach (var item in generalPerception)
            {
                foreach (var subItem in item)
                {
                    subItem.Initialize();
                }
            }
        }

        public override string HelpId
        {
            // The help topic id is a fixed string; it does not vary by side or device type.
            get { return "Help.28_EndFitting_Accessories_iPhone"; }
        }
    }
}

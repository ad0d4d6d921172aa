/*
 * A view model for an audiogram screen. It keeps measurement settings, bone-conduction inclusion
 * and remote-assistance state, and tracks whether the client has a stored audiogram and whether
 * the audiogram selector is shown. Initialize loads the starting state, event handlers keep the
 * flags current, and ConfirmClosing passes a combined "changed" flag to the represcription module
 * before allowing the view to close. A separate static helper compares corrected audiograms field
 * by field, with an absolute tolerance on numeric values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
// using Galmeria.Phoenix.CommonUI.Support.RepresciptionSupport; // IReprescriptionModule stands in Galmeria.Phoenix.CommonUI.Support (174)
// using Galmeria.Phoenix.CommonUI.WPFEssentials; // no type of it is used
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AudiometricAudiogram
{
    [Export(typeof(AudiometricAudiogramViewModel), IsSingleton = false)]
    public class AudiometricAudiogramViewModel : PhoenixViewModelBase, ICanBlockUserInteraction
    {
        /// <summary>
        /// Built in the constructor, filled in Initialize, and rebuilt on a settings requery; its
        /// InitialStateChanged feeds the change check in ConfirmClosing.
        /// </summary>
        private readonly AudiometricMeasurementSettings measurementSettingsProvider;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<IReprescriptionModule> represcriptionModule;
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<IInsituConfirmationService> insituConfirmation;
        private readonly Lazy<IFittingSupport> fittingSupport;
        /// <summary>
        /// Set to true only by the in-situ event for the active fitting session; ConfirmClosing
        /// reads it to decide whether to request in-situ confirmation.
        /// </summary>
        private bool represcriptionSkippedDueToInSitu;

        [ImportingConstructor]
        public AudiometricAudiogramViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IReprescriptionModule> represcriptionModule,
            Lazy<IUsageLogger> usageLogger,
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IInsituConfirmationService> insituConfirmation,
            Lazy<IFittingSupport> fittingSupport)
            : base(viewModelSupport)
        {
            // The session and UI-context providers are passed through as they are, so the settings
            // object can resolve them itself rather than receiving fixed values.
            measurementSettingsProvider = new AudiometricMeasurementSettings(
                viewModelSupport.ProvideFittingSession,
                clinicalDataManager,
                viewModelSupport.ProvideUiSynchronizationContext);

            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.represcriptionModule = represcriptionModule;
            this.officeClientManager = officeClientManager;
            this.insituConfirmation = insituConfirmation;
            this.fittingSupport = fittingSupport;

            // The cast forces usageLogger.Value to be created during construction, and it throws
            // InvalidCastException if the logger does not implement IUsageLoggingCommon. The other
            // Lazy dependencies are stored unresolved until Initialize or event subscription first
            // reads them.
            BCInclusion = new BCInclusion(
                viewModelSupport.EventAggregator,
                viewModelSupport.ProvideFittingSession,
                clinicalDataManager,
                remoteAssistanceStatus,
                (IUsageLoggingCommon)usageLogger.Value,
                BcInclusionSource.Audiogram);
        }

        public IEnumerable<MeasurementSetting> MeasurementSettings => measurementSettingsProvider.AvailableSettings;

        public bool IsInteractive
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsRemoteAssistanceEnabled
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public bool HasAudiograms
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public bool AudiogramSelectorIsVisible
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public bool AudiogramSelectionIsAvailable
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public BCInclusion BCInclusion { get; }

        public UICommand ShowAllAudiogramsCommand { get; private set; }
        public UICommand HideAllAudiogramsCommand { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
            measurementSettingsProvider.Initialize();

            // This is only the starting value; OnRemoteAssistanceOnOffChanged keeps it in step
            // afterwards, using the same inverted "off" flag.
            IsRemoteAssistanceEnabled = !remoteAssistanceStatus.Value.IsOff;
            BCInclusion.Initialize();

            OfficeClientId clientId = fittingSupport.Value.ClientId;
            // The flag is true when a latest audiogram exists for the current client. Later it is
            // only ever set to true, by OnNewAudiogramAvailable, and never cleared in this class.
            HasAudiograms = officeClientManager.Value.LoadLatestAudiogram(clientId) != null;
            // Whether the selector can be offered depends only on the acoustics-measurement
            // feature toggle, not on whether audiograms exist.
            AudiogramSelectionIsAvailable = IsFeatureEnabled(FeatureName.AcousticsMeasurement);
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // The Show and Hide commands form a pair. Both are enabled only while HasAudiograms is
            // true, and their visibility predicates are opposites, so exactly one of them is
            // visible for a given AudiogramSelectorIsVisible value.
            ShowAllAudiogramsCommand = new UICommand(ExecuteShowAllAudiograms, CanExecuteShowAllAudiograms, ShowAllAudiogramsIsVisible)
            {
                LabelKey = "String.Audiogram.Command.ShowAllAudiograms.Label"
            };

            HideAllAudiogramsCommand = new UICommand(ExecuteHideAllAudiograms, CanExecuteHideAllAudiograms, HideAllAudiogramsIsVisible)
            {
                LabelKey = "String.Audiogram.Command.HideAllAudiograms.Label"
            };
        }

        public override bool ConfirmClosing(string[] statesToEnter)
        {
            // Either source of change counts. For example, if the measurement settings are
            // unchanged but BC inclusion was toggled, hasChanges is true.
            bool hasChanges = measurementSettingsProvider.InitialStateChanged || BCInclusion.InitialStateChanged;

            // Only request in-situ confirmation when there are actually hearing-related changes
            if (hasChanges && represcriptionSkippedDueToInSitu)
            {
                insituConfirmation.Value.RequestConfirmation(true);
            }

            // Because && short-circuits, the represcription module is not asked to confirm when
            // the base confirmation returns false.
            bool isClosedConfirmed = base.ConfirmClosing(statesToEnter)
                                    && represcriptionModule.Value.ConfirmClosing(true, hasChanges);

            if (isClosedConfirmed)
            {
                // Interaction is turned off only after closing has been confirmed; a refused close
                // leaves the view interactive.
                IsInteractive = false;
            }

            return isClosedConfirmed;
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // All three handlers run on the simple UI thread, so they can set bound properties
            // directly.
            SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged, EventThread.SimpleUI);
            SubscribeToEvent<NewAudiogramAvailableEvent>(OnNewAudiogramAvailable, EventThread.SimpleUI);

            SubscribeToEvent<ReprescriptionSkippedDueToInSituEvent>(OnReprescriptionSkippedDueToInSitu, EventThread.SimpleUI);

            SubscribeToReprescriptionModule();
            BCInclusion.SubscribeToEvents();
        }

        private void SubscribeToReprescriptionModule()
        {
            // The subscriber key registered here is the same one UnsubscribeFromEvents uses to
            // remove the subscription, so the two must stay matched.
            Subscription subscription = new Subscription
            {
                Subscriber = Subscriber.ChangeRepresAudiogram,
                ReprescriptionMethod = ReprescriptionMethod.ProcessDynamic,
                KnownCauses = new[] { ReprescriptionCause.AudiogramEdited, ReprescriptionCause.BCInclusionChanged },
                ReprescriptionCause = ReprescriptionCause.AudiogramChanged
            };
            represcriptionModule.Value.Subscribe(subscription);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged);
            UnsubscribeFromEvent<NewAudiogramAvailableEvent>(OnNewAudiogramAvailable);
            UnsubscribeFromEvent<ReprescriptionSkippedDueToInSituEvent>(OnReprescriptionSkippedDueToInSitu);
            // Removal is by subscriber key, not by the Subscription object created in
            // SubscribeToReprescriptionModule.
            represcriptionModule.Value.Unsubscribe(Subscriber.ChangeRepresAudiogram);

            BCInclusion.UnsubscribeFromEvents();
        }

        private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e)
        {
            IsRemoteAssistanceEnabled = !e.IsRemoteAssistanceOff;
        }

        private void OnNewAudiogramAvailable(NewAudiogramAvailableEvent e)
        {
            HasAudiograms = true;
            // Only the Show command is refreshed. Hide can be visible only after Show has run, and
            // Show runs only when HasAudiograms is already true, so Hide's enabled state cannot
            // change here.
            ShowAllAudiogramsCommand.Refresh();
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Requery events for other fitting sessions are ignored. For the active session, both
            // helpers reload so their current and initial state match the new instrument settings.
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                measurementSettingsProvider.Reinitialize();
                BCInclusion.Reinitialize();
            }
        }

        private void OnReprescriptionSkippedDueToInSitu(ReprescriptionSkippedDueToInSituEvent e)
        {
            // Events carrying another session id leave the flag unchanged.
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                represcriptionSkippedDueToInSitu = true;
            }
        }

        public override string HelpId => "Help.13_Selection_Audiogram";

        #region Commands Execution & Code

        private void ExecuteShowAllAudiograms()
        {
            AudiogramSelectorIsVisible = true;
        }

        private bool CanExecuteShowAllAudiograms()
        {
            return HasAudiograms;
        }

        private bool ShowAllAudiogramsIsVisible()
        {
            return !AudiogramSelectorIsVisible;
        }

        private void ExecuteHideAllAudiograms()
        {
            AudiogramSelectorIsVisible = false;
        }

        private bool CanExecuteHideAllAudiograms()
        {
            return HasAudiograms;
        }

        private bool HideAllAudiogramsIsVisible()
        {
            return AudiogramSelectorIsVisible;
        }

        #endregion
    }

    /// <summary>
    /// Compares corrected audiograms by value. A pair of nulls counts as equal, and a single null
    /// counts as unequal, at every level.
    /// </summary>
    internal static class AudiometricEqualityExtensions
    {
        /// <summary>
        /// An absolute tolerance. For example, 20.0 and 20.0000005 differ by 5e-7 and compare
        /// equal, while 20.0 and 20.00001 differ by 1e-5 and do not.
        /// </summary>
        private const double Tolerance = 0.000001d;

        internal static bool AreEqual(Sideable<CorrectedAudiogram> current, Sideable<CorrectedAudiogram> other)
        {
            // Left is compared with Left and Right with Right, so both sides must match for the
            // pair to be equal.
            return AreEqual(current.Left, other.Left) && AreEqual(current.Right, other.Right);
        }

        internal static bool AreEqual(CorrectedAudiogram current, CorrectedAudiogram other)
        {
            if (current == null && other == null)
            {
                return true;
            }

            if (current == null || other == null)
            {
                return false;
            }
            
            // All four parts are evaluated before their results are combined, so comparison does
            // not stop at the first difference.
            bool isEqualACC = AreEqual(current.ACCorrected, other.ACCorrected);
            bool isEqualBCC = AreEqual(current.BCCorrected, other.BCCorrected);
            bool isEqualUCL = AreEqual(current.UCLCorrected, other.UCLCorrected);
            bool isEqualMS = Equal(current.MeasurementSetup, other.MeasurementSetup);

            return isEqualACC && isEqualBCC && isEqualUCL && isEqualMS;
        }
        

        private static bool AreEqual(BusinessLogic.Audiogram current, BusinessLogic.Audiogram other)
        {
            if (current == null && other == null)
            {
                return true;
            }

            if (current == null || other == null)
            {
                return false;
            }
 
            bool isEqualMPT = AreEqual(current.MeasurementPointTags, other.MeasurementPointTags);
            // Values and Frequencies are read through Spectrum casts of the audiograms, and each
            // pair of arrays is compared with the tolerance-based array overload.
            bool isEqualValues = AreEqual(((Spectrum)current).Values, ((Spectrum)other).Values);
            bool isEqualFrequencies = AreEqual(((Spectrum)current).Frequencies, ((Spectrum)other).Frequencies);
            
            return isEqualMPT && isEqualValues && isEqualFrequencies;
        }

        private static bool AreEqual(double[] current, double[] other)
        {
            if (current == null && other == null)
            {
                return true;
            }

            if (current == null || other == null)
            {
                return false;
            }

            // Checking the lengths first makes the index loop below safe for both arrays.
            if (current.Length != other.Length)
            {
                return false;
            }

            for (int i = 0; i < current.Length; i++)
            {
                // A NaN on either side makes this test false, so a NaN value never causes the
                // arrays to compare unequal.
                if (Math.Abs(current[i] - other[i]) > Tolerance)
                {
                    return false;
                }
            }

            return true;
        }

        private static bool AreEqual(IList<MeasurementPointTag> current, IList<MeasurementPointTag> other)
        {
            if (current == null && other == null)
            {
                return true;
            }

            if (current == null || other == null)
            {
                return false;
            }

            if (current.Count != other.Count)
            {
                return false;
            }

            for (int i = 0; i < current.Count; i++)
            {
                // Tags are compared position by position, so the same tags in a different order
                // compare unequal. Frequencies use the tolerance, while the tag values must match
                // exactly.
                if (Math.Abs(current[i].Frequency - other[i].Frequency) > Tolerance ||
                    current[i].MeasurementTag != other[i].MeasurementTag)
                {
                    return false;
                }
            }

            return true;
        }

        private static bool Equal(Audiometry current, Audiometry other)
        {
            if (current == null && other == null)
            {
                return true;
            }

            if (current == null || other == null)
            {
                return false;
            }

            // The setup is compared on method, transducer and unit only; no other member of
            // Audiometry is considered.
            return current.AudiometryMethod == other.AudiometryMethod &&
                   current.AudiometryTransducer == other.AudiometryTransducer &&
                   current.AudiometryUnit == other.AudiometryUnit;
        }
    }
}

#region

using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using System.Linq;

#endregion

namespace Galmeria.Phoenix.GenieViews.TransientNoiseAttenuation
{

    [Export(typeof(TransientNoiseAttenuationViewModel), IsSingleton = false)]
    public class TransientNoiseAttenuationViewModel : PhoenixViewModelBase, IContentAware
    {
        /// <summary>
        /// Defines the trimmer manager lazy.
        /// </summary>
        private readonly Lazy<ITrimmerManager> trimmerManager;

        /// <summary>
        /// Defines the program info provider.
        /// </summary>
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;

        /// <summary>
        /// Defines the program manager.
        /// </summary>
        private readonly Lazy<IProgramManager> programManager;

        /// <summary>
        /// Defines the tinnitus support.
        /// </summary>
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;

        /// <summary>
        /// The transient noise attenuation factory.
        /// </summary>
        private readonly TransientNoiseAttenuationSelection.Factory transientNoiseAttenuationFactory;

        /// <summary>
        /// Defines the hasContentToShow.
        /// </summary>
        private bool hasContentToShow = true;

        /// <summary>
        /// Defines the isEnabled.
        /// </summary>
        private bool isEnabled = true;

        /// <summary>
        /// Gets or sets the TransientNoiseAttenuation.
        /// </summary>
        public TransientNoiseAttenuationSelection TransientNoiseAttenuation { get; set; }

        /// <summary>
        /// Gets or sets the IsAvailable.
        /// </summary>
        public bool IsAvailable
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Initializes a new instance of the TransientNoiseAttenuationViewModel class.
        /// </summary>
        /// <param name="viewModelSupport">The viewModelSupport<see cref="IViewModelSupport"/>.</param>
        /// <param name="trimmerManager">The trimmerManager<see cref="Lazy{ITrimmerManager}"/>.</param>
        /// <param name="programInfoProvider">The programInfoProvider<see cref="Lazy{IProgramInfoProvider}"/>.</param>
        /// <param name="programManager">The programManager<see cref="Lazy{IProgramManager}"/>.</param>
        /// <param name="tinnitusSupport">The tinnitusSupport<see cref="Lazy{ITinnitusSupport}"/>.</param>
        /// <param name="transientNoiseAttenuationFactory">The transientNoiseAttenuationFactory<see cref="TransientNoiseAttenuationSelection.Factory"/>.</param>
        [ImportingConstructor]
        public TransientNoiseAttenuationViewModel(IViewModelSupport viewModelSupport,
                                      Lazy<ITrimmerManager> trimmerManager,
                                      Lazy<IProgramInfoProvider> programInfoProvider,
                                      Lazy<IProgramManager> programManager,
                                      Lazy<ITinnitusSupport> tinnitusSupport,
                                      TransientNoiseAttenuationSelection.Factory transientNoiseAttenuationFactory)
          : base(viewModelSupport)
        {
            this.transientNoiseAttenuationFactory = transientNoiseAttenuationFactory;
            this.trimmerManager = trimmerManager;
            this.programInfoProvider = programInfoProvider;
            this.programManager = programManager;
            this.tinnitusSupport = tinnitusSupport;
        }

        /// <summary>
        /// The Initialize.
        /// </summary>
        public override void Initialize()
        {
            // The selection must exist before InitializeTool runs, because every step of
            // InitializeTool reads TransientNoiseAttenuation.Path or calls into the selection.
            TransientNoiseAttenuation = transientNoiseAttenuationFactory();
            // Tool state is computed before base.Initialize, so whatever the base does during
            // initialization already sees the current content and availability.
            InitializeTool();
            base.Initialize();
        }

        /// <summary>
        /// Gets the TransientNoiseAttenuationInfo.
        /// </summary>
        [LanguageChangeAware]
        public string TransientNoiseAttenuationInfo
        {
            get
            {
                // SingleOrDefault returns null when the path matches no trimmer, but throws if it
                // matches more than one, so the path is expected to name at most one trimmer.
                Trimmer transientNoiseAttenuationTrimmer = trimmerManager.Value.GetTrimmers(ActiveFittingSessionId, new[] { TransientNoiseAttenuation.Path }).SingleOrDefault();
                // A missing trimmer, or one with fewer than six possible values (for example
                // five), gets the standard info text; six or more values get the TopPricePoint
                // text.
                return transientNoiseAttenuationTrimmer == null || transientNoiseAttenuationTrimmer.PossibleValues.Length < 6
                    ? GetLocalizedString("String.BasicFitting.TransientNoiseAttenuation.Info")
                    : GetLocalizedString("String.BasicFitting.TransientNoiseAttenuation.Info.TopPricePoint");
            }
        }

        /// <summary>
        /// The SubscribeToEvents.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            // The selection's own subscriptions follow this view model's, and both are undone
            // together in UnsubscribeFromEvents.
            TransientNoiseAttenuation.SubscribeToEvents();
        }

        /// <summary>
        /// The UnsubscribeFromEvents.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            TransientNoiseAttenuation.UnsubscribeFromEvents();
        }

        /// <summary>
        /// The OnInstrumentSettingsRequerySuggested.
        /// </summary>
        /// <param name="e">The EventArgs<see cref="InstrumentSettingsRequerySuggestedEvent"/>.</param>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            base.OnInstrumentSettingsRequerySuggested(e);
            // Unlike the handlers below, this reinitializes without comparing the event's fitting
            // session to the active one.
            InitializeTool();
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            // Only a change of active program in the active session rebuilds the tool; other
            // program manager state changes leave it untouched.
            if (ActiveFittingSessionId == e.FittingSessionId && e.IsActiveProgramChanged)
            {
                InitializeTool();
            }
        }

        /// <summary>
        /// Called when Connect Sides Lost/Aquired.
        /// </summary>
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            if (ActiveFittingSessionId == e.FittingSessionId)
            {
                // Any connection change in the active session rebuilds the tool, because trimmer
                // data and availability depend on which sides are connected.
                InitializeTool();
            }
        }

        /// <summary>
        /// The InitializeTool.
        /// </summary>
        private void InitializeTool()
        {
            // The selection is initialized first, so the trimmer path query and availability
            // checks that follow run against freshly loaded data.
            InitializeTrimmerData();
            UpdateHasContentToShow();
            UpdateToolAvailability();
        }

        /// <summary>
        /// The InitializeTrimmerData.
        /// </summary>
        private void InitializeTrimmerData()
        {
            TransientNoiseAttenuation.Initialize();
        }

        /// <summary>
        /// The UpdateHasContentToShow.
        /// </summary>
        private void UpdateHasContentToShow()
        {
            string[] trimmerPaths = trimmerManager.Value.QueryTrimmerPaths(ActiveFittingSessionId, TransientNoiseAttenuation.Path);
            // An empty path array means the instrument has no matching trimmer, so the control is
            // hidden.
            HasContentToShow = trimmerPaths.Any();
        }

        /// <summary>
        /// The UpdateToolAvailability.
        /// </summary>
        private void UpdateToolAvailability()
        {
            var isCoilProgram = programInfoProvider.Value.IsCoilOnlyProgram(ProgramManagerHelper.GetActiveProgramTemplate(
              programManager.Value, ActiveFittingSessionId));
            var tinnitusSupportOnMicro = tinnitusSupport.Value.IsMicrophoneMuted(ActiveFittingSessionId);

            // The control is offered only in a program that is not coil-only and while the
            // microphone is not muted; either condition alone disables it.
            IsAvailable = !isCoilProgram && !tinnitusSupportOnMicro;
        }

        /// <summary>
        /// Gets or sets a value indicating whether HasContentToShow.
        /// </summary>
        public bool HasContentToShow
        {
            get { return hasContentToShow; }
            set
            {
                // The field holds the value; the backing value is kept in step so bound UI is
                // notified when this flips after binding.
                if (hasContentToShow != value)
                {
                    hasContentToShow = value;
                }
                SetBackingValue(value);
            }
        }

        #region IContentAware Implementation

        /// <summary>
        /// Sets the enabled state of the tool including databound visual responses or behaviors.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    // Raised only when the value actually changes, so setting the same value twice
                    // fires the event once.
                    IsEnabledChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when this instance sets the isEnabled to true or false.
        /// </summary>
        public event EventHandler IsEnabledChanged;

        #endregion
    }
}

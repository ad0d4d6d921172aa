/*
 * Keeps a header string for a fitting graph up to date for one side. The text comes from the
 * current header provider, given a fitting session id and the side. The id is the explicit one if
 * set, otherwise the first active temporary session of the listed owners. The id is looked up
 * again when temporary sessions start or end, and the header is rebuilt when the id changes or the
 * provider suggests an update. After cleanup, every handler returns without doing anything.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    [Export(typeof(FittingGraphHeaderViewModel), IsSingleton = false)]
    public class FittingGraphHeaderViewModel : PhoenixViewModelBase
    {
        #region Members

        private string fittingSessionId;
        /// <summary>
        /// Lazy, so the session manager is only resolved when a session is first looked up and no
        /// explicit id is set.
        /// </summary>
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;

        /// <summary>
        /// Only active sessions owned by these owners are taken as the fitting session.
        /// </summary>
        private readonly TemporarySessionOwner[] friendlyTemporarySessionOwners = {
            TemporarySessionOwner.CommonOwners.Acoustics
        };

        /// <summary>
        /// For satisfying an IViewModel contract regarding cleanup after closing. Some
        /// Windows Form control might still try to use this ViewModel object after that.
        /// </summary>
        private bool isCleaned;

        #endregion Members

        #region Properties

        /// <summary>
        /// GetFittingSession reads this on every lookup, so it must be set before Initialize to
        /// take effect there; while non-null, session events cannot change the id.
        /// </summary>
        public string ExplicitSessionId { get; set; }

        #endregion Properties

        #region Construction

        [ImportingConstructor]
        public FittingGraphHeaderViewModel(Lazy<ITemporarySessionManager> temporarySessionManager,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.temporarySessionManager = temporarySessionManager;
        }

        #endregion Construction

        #region Public Methods

        public override void Initialize(object state, string locale)
        {
            base.Initialize(state, locale);
            // The id is set before the provider is initialized and the header built, so the first
            // header already uses it.
            fittingSessionId = GetFittingSession();
            HeaderProvider?.Initialize();
            UpdateHeader();
        }

        public override void CleanupAfterClosing()
        {
            // Set before base cleanup, so events still delivered to the handlers afterwards are
            // ignored.
            isCleaned = true;
            base.CleanupAfterClosing();
            HeaderProvider?.Uninitialize();
        }

        #endregion Public Methods

        #region Binding properties

        public string Header
        {
            get => GetBackingValue<string>(nameof(Header));
            protected set => SetBackingValue(value, nameof(Header));
        }

        public IGraphHeaderProvider HeaderProvider
        {
            get => GetBackingValue<IGraphHeaderProvider>(nameof(HeaderProvider));
            // Moves the update subscription from the old provider to the new one, so only the
            // current provider can trigger header rebuilds.
            set
            {
                var oldProvider = HeaderProvider;
                if (oldProvider != null)
                {
                    oldProvider.HeaderUpdateSuggested -= OnHeaderUpdateSuggested;
                }

                SetBackingValue(value, nameof(HeaderProvider));

                if (value is { })
                {
                    value.HeaderUpdateSuggested += OnHeaderUpdateSuggested;
                }
            }
        }

        public StrictSide Side { get; set; }

        public string SideName => Side.ToString();

        #endregion

        #region Protected Methods

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<TemporarySessionStartedEvent>(OnTemporarySessionStarted, EventThread.MainThread);
            SubscribeToEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded, EventThread.MainThread);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<TemporarySessionStartedEvent>(OnTemporarySessionStarted);
            UnsubscribeFromEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);

            // The provider subscription is separate from the event-bus subscriptions above, so it
            // is released here as well.
            if (HeaderProvider is { })
            {
                HeaderProvider.HeaderUpdateSuggested -= OnHeaderUpdateSuggested;
            }
        }

        #endregion Protected Methods

        #region Private Event Handlers
        private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
        {
            if (isCleaned)
            {
                return;
            }
            UpdateSessionId();
        }

        private void OnTemporarySessionStarted(TemporarySessionStartedEvent e)
        {
            if (isCleaned)
            {
                return;
            }
            UpdateSessionId();
        }

        private void OnHeaderUpdateSuggested(object sender, EventArgs e)
        {
            if (isCleaned)
            {
                return;
            }
            UpdateHeader();
        }

        #endregion Private Event Handlers

        #region Private Helpers


        private void UpdateSessionId()
        {
            var newSessionId = GetFittingSession();
            ChangeSessionId(newSessionId);
        }

        /// <summary>
        /// For example, with ExplicitSessionId "abc" the result stays "abc" whatever sessions start
        /// or end; with it null, the manager is asked each time.
        /// </summary>
        private string GetFittingSession() => ExplicitSessionId
            ?? temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);

        private void ChangeSessionId(string newSessionId)
        {
            // Equal ids, including both null, skip the rebuild.
            if (newSessionId == fittingSessionId)
            {
                return; // optimization to avoid unnecessary updates
            }
            fittingSessionId = newSessionId;

            UpdateHeader();
        }

        [LanguageChangeAware]
        private void UpdateHeader()
        {
            // Without a provider, Header keeps whatever value it last had.
            if (HeaderProvider != null)
            {
                Header = HeaderProvider.GetHeader(fittingSessionId, Side);
            }
        }

        #endregion Private Helpers
    }
}

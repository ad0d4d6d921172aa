/*
 * Holds the per-side header texts shown above a pair of fitting graphs, one for the left side and
 * one for the right. Initialize resolves the active fitting session for the acoustics owner,
 * initializes the header provider and fills GraphHeaders. After that, the provider's
 * HeaderUpdateSuggested event re-runs the same update. The HeaderProvider setter keeps that event
 * wired only to the current provider, and UnsubscribeFromEvents and CleanupAfterClosing release it
 * when the view closes.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    [Export(typeof(DualFittingGraphsViewModel), IsSingleton = false)]
    public class DualFittingGraphsViewModel : PhoenixViewModelBase, ILoggable
    {
        /// <summary>
        /// Set in Initialize and passed to every header lookup.
        /// </summary>
        private string fittingSessionId;
        private readonly Lazy<ILogging<FittingGraphViewModel>> logging;

        public ILogging Logging
        {
            get { return logging?.Value; }
        }

        private Lazy<ITemporarySessionManager> temporarySessionManager;

        /// <summary>
        /// Initialize considers only sessions owned by these owners when it picks the active
        /// session.
        /// </summary>
        private readonly TemporarySessionOwner[] friendlyTemporarySessionOwners =
        {
            TemporarySessionOwner.CommonOwners.Acoustics
        };

        public Sideable<string> GraphHeaders { get; } = new Sideable<string>();

        [ImportingConstructor]
        public DualFittingGraphsViewModel(IViewModelSupport viewModelSupport, Lazy<ITemporarySessionManager> temporarySessionManager, [Instance(IsOptional = true)] Lazy<ILogging<FittingGraphViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.logging = logging;
            this.temporarySessionManager = temporarySessionManager;
        }

        public bool ShowHeader
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public IGraphHeaderProvider HeaderProvider
        {
            get { return GetBackingValue<IGraphHeaderProvider>(); }
            set
            {
                // The old provider is detached before the new value is stored, so setting the same
                // provider again does not subscribe the handler twice.
                var header = HeaderProvider;
                if (header != null)
                {
                    header.HeaderUpdateSuggested -= OnHeaderUpdateSuggested;
                }

                SetBackingValue(value);

                if (value != null)
                {
                    value.HeaderUpdateSuggested += OnHeaderUpdateSuggested;
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // The session id must be known before UpdateHeader runs, because UpdateHeader passes
            // it to GetHeader for each side.
            fittingSessionId = temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);
            HeaderProvider?.Initialize();
            UpdateHeader();
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            HeaderProvider?.Uninitialize();
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            if (HeaderProvider != null)
            {
                HeaderProvider.HeaderUpdateSuggested -= OnHeaderUpdateSuggested;
            }
        }

        [LanguageChangeAware]
        private void UpdateHeader()
        {
            // When ShowHeader is false or no provider is set, neither side is assigned and earlier
            // header texts stay in place, but the change notification below is still raised.
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                if (ShowHeader && HeaderProvider != null)
                {
                    GraphHeaders.Assign(side, HeaderProvider.GetHeader(fittingSessionId, side));
                }
            }

            RaisePropertyChanged(nameof(GraphHeaders));
        }

        private void OnHeaderUpdateSuggested(object sender, EventArgs e)
        {
            UpdateHeader();
        }
    }
}

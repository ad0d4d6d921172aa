using System;
using JetBrains.Annotations;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Provides data about the "No instrument" label of another instrument
    /// </summary>
    [Export(typeof(INoInstrumentLabelData), IsSingleton = false)]
    public class NoInstrumentLabelData : PhoenixLanguageAwareBase, INoInstrumentLabelData
    {
        /// <summary>
        /// Lazy defers resolving these until first use through Value, which happens in Update or
        /// UpdateLabel rather than in the constructor.
        /// </summary>
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<ICROSSupport> crosSupport;
        private readonly IViewModelSupport viewModelSupport;
        private readonly string instrumentLabelKey;
        private readonly string crosTransmitterLabelKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="NoInstrumentLabelData"/> class
        /// </summary>
        /// <param name="instrumentLabelKey">The translation key for the label to show when any instrument is not present, non-CROS session, if null a default label will be provided</param>
        /// <param name="crosTransmitterLabelKey">The translation key for the label to show when any instrument is not present, CROS session, if null a default label will be provided</param>
        /// <param name="selectionSupport">The SelectionSupport to use for retrieving the current state of the instruments</param>
        /// <param name="crosSupport">The CROSSupport to use for retrieving the current state of the CROS support</param>
        /// <param name="viewModelSupport">The ViewModelSupport to use for retrieving the current state of the view model</param>
        [ImportingConstructor]
        public NoInstrumentLabelData([CanBeNull] string instrumentLabelKey, [CanBeNull] string crosTransmitterLabelKey, Lazy<ISelectionSupport> selectionSupport, Lazy<ICROSSupport> crosSupport, IViewModelSupport viewModelSupport) : base(viewModelSupport?.EventAggregator)
        {
            this.selectionSupport = selectionSupport;
            this.crosSupport = crosSupport;
            this.viewModelSupport = viewModelSupport;

            // Only null falls back to a default key. An empty string is kept, and UpdateLabel then
            // produces an empty label.
            this.instrumentLabelKey = instrumentLabelKey ?? "String.Common.Instrument.NoInstrument";
            this.crosTransmitterLabelKey = crosTransmitterLabelKey ?? "String.Common.CrosTransmitter.NoInstrument";
        }

        /// <inheritdoc/>
        public Sideable<bool> IsAvailable
        {
            get { return GetBackingValue<Sideable<bool>>(); }
            private set { SetBackingValue(value); }
        }

        /// <inheritdoc/>
        public string Label
        {
            get { return GetBackingValue<string>(); }
            private set { SetBackingValue(value); }
        }

        /// <inheritdoc/>
        public void SubscribeToEvents()
        {
            // Each subscription must be matched in UnsubscribeFromEvents. All three handlers
            // recompute both IsAvailable and Label.
            SubscribeToEvent<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested);
            SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
        }

        /// <inheritdoc/>
        public void UnsubscribeFromEvents()
        {
            UnsubscribeFromEvent<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested);
            UnsubscribeFromEvent<SelectionChangedEvent>(OnSelectionChanged);
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
        }

        /// <inheritdoc/>
        public void Initialize()
        {
            // Sets the initial state, because no event may arrive before the label is first shown.
            Update();
        }

        /// <inheritdoc/>
        protected override void OnLanguageChanged()
        {
            // A language change can only affect the translated text, so availability is not
            // recomputed here.
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            // CROS reception for the current session is looked up again on every call. A switch
            // into or out of CROS picks the other key on the next update.
            string key = crosSupport.Value.GetCROSReception(viewModelSupport.ProvideFittingSession.Value.SessionId) ? crosTransmitterLabelKey : instrumentLabelKey;
            // An empty key yields an empty label without calling the string resolver.
            Label = string.IsNullOrEmpty(key) ? string.Empty : viewModelSupport.StringResolver.Value.GetString(key);
        }

        private void Update()
        {
            // A side is marked available exactly when it has no instrument, because the "no
            // instrument" label is shown there.
            IsAvailable = new Sideable<bool> { Left = !selectionSupport.Value.HasLeftInstrument, Right = !selectionSupport.Value.HasRightInstrument };
            UpdateLabel();
        }

        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            // Selection events from other fitting sessions are ignored.
            if(e.FittingSessionId != viewModelSupport.ProvideFittingSession.Value.SessionId)
            {
                return;
            }
            Update();
        }

        private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            if(e.FittingSessionId != viewModelSupport.ProvideFittingSession.Value.SessionId)
            {
                return;
            }
            
            Update();
        }
        
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // Unlike the other handlers, this one does not filter by session.
            Update();
        }

        /// <summary> The NoInstrumentLabelData factory. </summary>
        /// <param name="instrumentLabelKey">Key for Instrument not present non-CROS label lookup.</param>
        /// <param name="crosTransmitterLabelKey">Key for Instrument not present CROS label lookup.</param>
        /// <returns>The instantiated NoInstrumentLabelData.</returns>
        [ImportingFactory]
        public delegate INoInstrumentLabelData Factory([CanBeNull] string instrumentLabelKey = null, [CanBeNull] string crosTransmitterLabelKey = null);
    }
}

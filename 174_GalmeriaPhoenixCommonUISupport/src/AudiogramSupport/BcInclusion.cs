/*
 * Backs the checkbox that decides whether the bone-conduction audiogram is used for the current
 * fitting session. Initialize reads the stored setting, the remote assistance state and whether
 * any BC data exists, then builds the command once. Audiogram, instrument-settings and
 * remote-assistance events call Refresh, which re-reads the setting and data and re-syncs the
 * checkbox. Running the command writes the checkbox value back through the clinical data manager
 * and logs it. Initialize must run before any subscribed event arrives, because Refresh uses
 * Command.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.ClientManager;

namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    public class BCInclusion : PhoenixLanguageAwareBase
    {
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly IUsageLoggingCommon usageLogger;
        /// <summary>
        /// Only passed on to the usage logger with each change.
        /// </summary>
        private readonly BcInclusionSource source;
        private bool isBCAudiogramEmpty;
        /// <summary>
        /// Setting read at the last Initialize; InitialStateChanged compares the current stored
        /// setting against it.
        /// </summary>
        private bool initialState;
        private bool currentState;

        public bool InitialStateChanged
        {
            get
            {
                // Reading this property also updates currentState, so it queries the clinical data
                // manager each time.
                this.currentState = this.GetUseBc();
                return this.initialState != this.currentState;
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="BCInclusion" /> class.
        /// </summary>
        /// <param name="eventAggregator"><see cref="IEventAggregator" /> instance.</param>
        public BCInclusion(
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            IUsageLoggingCommon usageLogger,
            BcInclusionSource source)
            : base(eventAggregator)
        {
            this.provideFittingSession = provideFittingSession;
            this.clinicalDataManager = clinicalDataManager;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.usageLogger = usageLogger;
            this.source = source;
        }

        public UICommand Command { get; private set; }

        public bool IsRemoteAssistanceOff
        {
            get => this.GetBackingValue<bool>(nameof(this.IsRemoteAssistanceOff));
            private set => this.SetBackingValue(value, nameof(this.IsRemoteAssistanceOff));
        }

        public void Reinitialize()
        {
            this.Initialize();
        }

        public void Initialize()
        {
            this.initialState = this.GetUseBc();
            this.currentState = this.initialState;
            this.IsRemoteAssistanceOff = this.remoteAssistanceStatus.Value.IsOff;
            this.isBCAudiogramEmpty = this.CheckIfBCAudiogramIsEmpty();

            // The command is built only once, so Reinitialize keeps the same instance that views
            // are bound to and only resets its state.
            if (this.Command == null)
            {
                this.Command = new UICommand(
                    this.UpdateUseBc,
                    this.CanExecuteUpdateUseBc,
                    () => true)
                {
                    Id = "Command.AudiometricAudiogram.Settings.BCInclusion.Checkbox",
                    LabelKey = "String.AudiometricAudiogram.Settings.BCInclusion.Checkbox.Label",
                };
            }

            // The box shows unchecked whenever the command is disabled, even if the stored setting
            // is true, e.g. remote assistance on.
            this.Command.IsChecked = this.initialState && this.Command.CanExecute(null);
        }

        public void SubscribeToEvents()
        {
            // UnsubscribeFromEvents removes these same three handlers; a handler added here must
            // also be removed there.
            this.SubscribeToEvent<AudiogramChangedEvent>(this.OnAudiogramChanged);
            this.SubscribeToEvent<InstrumentSettingsRequerySuggestedEvent>(this.OnInstrumentSettingsRequerySuggested);
            this.SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(this.OnRemoteAssistanceOnOffChanged);
        }

        public void UnsubscribeFromEvents()
        {
            this.UnsubscribeFromEvent<AudiogramChangedEvent>(this.OnAudiogramChanged);
            this.UnsubscribeFromEvent<InstrumentSettingsRequerySuggestedEvent>(
                this.OnInstrumentSettingsRequerySuggested);
            this.UnsubscribeFromEvent<RemoteAssistanceOnOffChangedEvent>(this.OnRemoteAssistanceOnOffChanged);
        }

        private void OnAudiogramChanged(AudiogramChangedEvent e)
        {
            // Events for other fitting sessions are ignored.
            if (e.FittingSessionId == this.provideFittingSession.Value.SessionId)
            {
                this.Refresh();
            }
        }

        private bool CheckIfBCAudiogramIsEmpty()
        {
            // Returns true only if both sides lack BC data; e.g. left empty and right measured
            // gives All false, so the command can be enabled.
            return new[] { StrictSide.Left, StrictSide.Right }
                .All(
                    side =>
                    {
                        // The null-conditional chain hands null to IsNullOrEmpty when there is no
                        // measured audiogram or no data for that side.
                        var bcAudiogram = this.clinicalDataManager.Value
                            .GetMeasuredAudiogram(this.provideFittingSession.Value.SessionId)
                            ?.Value(side)
                            ?.BCAudiogram;
                        return bcAudiogram.IsNullOrEmpty();
                    });
        }

        private void UpdateUseBc()
        {
            // The checkbox state is the value stored, so IsChecked must already hold the new
            // choice when this runs.
            this.clinicalDataManager.Value.UseBCAudiogram(this.provideFittingSession.Value.SessionId, this.Command.IsChecked);
            this.usageLogger.BcInclusionChanged(this.Command.IsChecked, this.source);
        }

        private bool CanExecuteUpdateUseBc()
        {
            // Both conditions are needed: at least one side has BC data and remote assistance is
            // off.
            return this.isBCAudiogramEmpty == false && this.IsRemoteAssistanceOff == true;
        }

        private bool GetUseBc()
        {
            return this.clinicalDataManager.Value.IsBCAudiogramUsed(this.provideFittingSession.Value.SessionId);
        }

        private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            if (e.FittingSessionId == this.provideFittingSession.Value.SessionId)
            {
                this.Refresh();
            }
        }

        private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e)
        {
            // This event carries no session id, so it refreshes whatever the session is.
            this.IsRemoteAssistanceOff = e.IsRemoteAssistanceOff;
            this.Refresh();
        }

        private void Refresh()
        {
            this.currentState = this.GetUseBc();
            this.isBCAudiogramEmpty = this.CheckIfBCAudiogramIsEmpty();
            // The command re-evaluates CanExecute from the fresh isBCAudiogramEmpty before
            // IsChecked is recomputed from it.
            this.Command.Refresh();
            this.Command.IsChecked = this.currentState && this.Command.CanExecute(null);
        }
    }
}

/*
 * Controls a per-side info icon next to the spoken notification level selector. The icon is
 * available only when that side's instrument is not connected and the session's instrument
 * selection passes both generation checks. Initialize sets the id and description and computes
 * availability by querying the connect manager for the current fitting session. Once
 * SubscribeToEvents has run, each connected-sides change recomputes availability from the side
 * list carried in the event instead of querying the connect manager again.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    [Export(IsSingleton = false)]
    public class LevelSelectionInfoIcon : UIDataItem
    {
        private readonly StrictSide side;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IProvideFittingSession> provideFittingSession;

        public bool IsAvailable
        {
            get => GetBackingValue<bool>("IsAvailable");
            set => SetBackingValue(value, "IsAvailable");
        }

        [ImportingConstructor]
        public LevelSelectionInfoIcon(StrictSide side, Lazy<IConnectManager> connectManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IProvideFittingSession> provideFittingSession)
        {
            this.side = side;
            this.connectManager = connectManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.provideFittingSession = provideFittingSession;
        }

        public void Initialize()
        {
            // The side is part of the id, giving each side's icon a distinct id.
            Id = $"AudibleIndicatorSettings.VoiceSettingsSection.InfoIcon.{side}";
            DescriptionKey = "String.Indicators.SpokenNotification.SpokenSelector.InfoIcon.Description";

            IsAvailable = !IsInstrumentConnected(side) && HasSimpleSpokenNotification();
        }

        public void SubscribeToEvents()
        {
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChangedEvent);
        }
        public void UnsubscribeFromEvents()
        {
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChangedEvent);
        }

        private void OnConnectedSidesChangedEvent(ConnectedSidesChangedEvent e)
        {
            // This local function shadows the method of the same name for this handler. A side
            // counts as connected only when NewSides is non-null and contains it, so a null list
            // means not connected.
            bool IsInstrumentConnected(StrictSide side) => e.NewSides?.Contains(side) == true;

            IsAvailable = !IsInstrumentConnected(side) && HasSimpleSpokenNotification();
        }

        private bool IsInstrumentConnected(StrictSide side)
        {
            Sideable<ConnectInfo> connectInfos = connectManager.Value.GetConnectInfo(provideFittingSession.Value.SessionId);

            // A side missing from the connect info counts as not connected.
            return connectInfos.HasSide(side) && connectInfos.Value(side).ConnectionStatus == InstrumentConnectionStatus.Connected;
        }

        private bool HasSimpleSpokenNotification()
        {
            // The selection snapshot is materialized once so that both Any checks read the same
            // array.
            var instrumentKeys = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(provideFittingSession.Value.SessionId).AsEnumerable().ToArray();
            // The two conditions are checked independently, so different instruments may satisfy
            // each one. An empty selection fails both checks and keeps the icon hidden.
            return instrumentKeys.Any(instrumentKey => instrumentKey.IsGenerationOrLater(6, 0)) && instrumentKeys.Any(instrumentKey => instrumentKey.IsGenerationEarlierThan(7, 2));
        }

        [ImportingFactory]
        public delegate LevelSelectionInfoIcon Factory(StrictSide side);
    }
}

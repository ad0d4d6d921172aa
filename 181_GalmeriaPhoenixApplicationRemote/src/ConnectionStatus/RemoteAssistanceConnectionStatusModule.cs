/*
 * Tracks whether the current fitting session's remote assistance link is fully up, meaning both
 * the HCP side and the end-user partner report connected. Two posted events each update one flag,
 * and only events whose fitting session id matches the provider's current id count. Every update
 * recomputes the combined value. A RemoteAssistanceIsConnectionOkChangedEvent is published only
 * when that value actually changes.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.FittingSessionId;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Galmeria.Phoenix.Application.RemoteAssistance.ConnectionStatus
{
    [Export(typeof(IRemoteAssistanceConnectionStatus), typeof(IPhoenixModule), IsSingleton = true)]
    public class RemoteAssistanceConnectionStatusModule : Module, IRemoteAssistanceConnectionStatus
    {
        private readonly Lazy<IRemoteAssistanceFittingSessionIdProvider> remoteAssistanceFittingSessionIdProvider;
        /// <summary>
        /// Combined flag behind IsConnectionOk; starts false, like both source flags.
        /// </summary>
        private bool isConnectionOk;
        private bool isHcpConnected;
        private bool isEndUserConnected;

        [ImportingConstructor]
        public RemoteAssistanceConnectionStatusModule(Lazy<IRemoteAssistanceFittingSessionIdProvider> remoteAssistanceFittingSessionIdProvider, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.remoteAssistanceFittingSessionIdProvider = remoteAssistanceFittingSessionIdProvider;
        }

        public override void Initialize()
        {
            SubscribeToEvent<RemoteAssistanceConnectionChangedEvent>(OnRemoteAssistanceConnectionChanged, EventThread.Posted);
            SubscribeToEvent<RemoteAssistancePartnerConnectionStatusChangedEvent>(OnRemoteAssistancePartnerConnectionStatusChanged, EventThread.Posted);
        }

        /// <summary>
        /// Events for other fitting sessions are ignored; while the provider's id is null, only an
        /// event with a null id would match.
        /// </summary>
        private void OnRemoteAssistancePartnerConnectionStatusChanged(RemoteAssistancePartnerConnectionStatusChangedEvent e)
        {
            if (remoteAssistanceFittingSessionIdProvider.Value.FittingSessionId == e.FittingSessionId)
            {
                // Any partner status other than Connected, including transitional ones, counts as
                // not connected.
                isEndUserConnected = e.Info.PartnerStatus == BusinessLogic.RemoteAssistanceManager.ConnectionStatus.Connected;
                UpdateIsConnectionOk();
            }
        }

        private void OnRemoteAssistanceConnectionChanged(RemoteAssistanceConnectionChangedEvent e)
        {
            if (remoteAssistanceFittingSessionIdProvider.Value.FittingSessionId == e.FittingSessionId)
            {
                // As with the partner flag, only the Connected status counts; every other status
                // clears this flag.
                isHcpConnected = e.Status.Status == RemoteAssistanceConnectionStatus.Connected;
                UpdateIsConnectionOk();
            }
        }

        /// <summary>
        /// Both flags must be true. For example, HCP connected with the end user disconnected gives
        /// false, and no event is published if the value was already false.
        /// </summary>
        private void UpdateIsConnectionOk()
        {
            IsConnectionOk = isHcpConnected && isEndUserConnected;
        }

        public bool IsConnectionOk
        {
            get => isConnectionOk;
            // Setting the same value again publishes nothing, so subscribers see only real
            // transitions.
            protected set
            {
                if (isConnectionOk != value)
                {
                    isConnectionOk = value;
                    
                    PublishEvent(new RemoteAssistanceIsConnectionOkChangedEvent
                    {
                        IsConnectionOk = IsConnectionOk
                    });
                }
            }
        }
    }
}

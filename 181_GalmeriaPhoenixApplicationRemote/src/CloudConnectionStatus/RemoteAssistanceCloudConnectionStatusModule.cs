/*
 * Tracks the cloud (Azure) connection status and the phone (partner) connection status for the
 * current fitting session from events on the event bus. Incoming events are applied only when
 * their fitting session ID matches the provider's, and are mapped to local enums by two switch
 * converters. Both setters ignore unchanged values and publish a change event otherwise. Any Azure
 * status other than Connected forces the phone status to Unknown, and an OffState transition
 * resets both. Initialize must run before any status is tracked, because it registers the
 * handlers.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.FittingSessionId;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Composition;
using Galmeria.RemoteAssistance.CloudSessionInterface;
using PartnerConnectionStatus = Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConnectionStatus;

namespace Galmeria.Phoenix.Application.RemoteAssistance.CloudConnectionStatus;

/// <summary>
/// Exported under both the status interface and IPhoenixModule as one singleton, so the instance
/// that answers status queries is the same one that gets Initialize and receives events.
/// </summary>
[Export(typeof(IRemoteAssistanceCloudConnectionStatus), typeof(IPhoenixModule), IsSingleton = true)]
public class RemoteAssistanceCloudConnectionStatusModule : CommonUI.Module, IRemoteAssistanceCloudConnectionStatus
{
    private readonly Lazy<IRemoteAssistanceFittingSessionIdProvider> remoteAssistanceFittingSessionIdProvider;
    private AzureConnectionStatus azureConnectionStatus;
    private PhoneConnectionStatus phoneConnectionStatus;

    [ImportingConstructor]
    public RemoteAssistanceCloudConnectionStatusModule(
        Lazy<IRemoteAssistanceFittingSessionIdProvider> remoteAssistanceFittingSessionIdProvider,
        CommonUI.IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
        this.remoteAssistanceFittingSessionIdProvider = remoteAssistanceFittingSessionIdProvider;
    }

    /// <inheritdoc cref="IRemoteAssistanceCloudConnectionStatus.AzureConnectionStatus" />
    public AzureConnectionStatus AzureConnectionStatus
    {
        get => azureConnectionStatus;
        private set
        {
            // The equality guard suppresses duplicate change events and also skips the phone reset
            // when the Azure value repeats.
            if (azureConnectionStatus == value)
            {
                return;
            }

            azureConnectionStatus = value;
            // The phone reset runs before the Azure event is published, so subscribers see any
            // PhoneConnectionStatusChangedEvent first and read a consistent phone status when the
            // Azure event arrives.
            SetPhoneConnectionStatusForAzureConnectionStatus();
            PublishEvent(new AzureConnectionStatusChangedEvent { NewAzureConnectionStatus = value });
        }
    }

    /// <inheritdoc cref="IRemoteAssistanceCloudConnectionStatus.PhoneConnectionStatus" />
    public PhoneConnectionStatus PhoneConnectionStatus
    {
        get => phoneConnectionStatus;
        private set
        {
            if (phoneConnectionStatus == value)
            {
                return;
            }

            phoneConnectionStatus = value;
            PublishEvent(new PhoneConnectionStatusChangedEvent { NewPhoneConnectionStatus = value });
        }
    }

    /// <inheritdoc cref="CommonUI.Module.Initialize" />
    public override void Initialize()
    {
        // Until these subscriptions exist, both statuses keep their field defaults and no change
        // events are published.
        SubscribeToEvent<RemoteAssistanceConnectionChangedEvent>(OnRemoteAssistanceConnectionChanged, EventThread.CalledThread);
        SubscribeToEvent<RemoteAssistancePartnerConnectionStatusChangedEvent>(OnRemoteAssistancePartnerConnectionStatusChanged, EventThread.CalledThread);
        SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged, EventThread.CalledThread);
    }

    private void OnRemoteAssistanceConnectionChanged(RemoteAssistanceConnectionChangedEvent e)
    {
        // Only status updates belonging to the current fitting session are applied, so that
        // simultaneous connections from different HCPs do not update each other's status.
        if (remoteAssistanceFittingSessionIdProvider.Value.FittingSessionId == e.FittingSessionId)
        {
            // Example: a Reconnecting update maps to RequestedAndFailed, which is not Connected,
            // so the setter also drops the phone status to Unknown.
            AzureConnectionStatus = ConvertToAzureConnectionStatus(e.Status.Status);
        }
    }

    private void OnRemoteAssistancePartnerConnectionStatusChanged(RemoteAssistancePartnerConnectionStatusChangedEvent e)
    {
        // Only partner status updates belonging to the current fitting session are applied, so that
        // simultaneous connections from different HCPs do not update each other's status.
        if (remoteAssistanceFittingSessionIdProvider.Value.FittingSessionId == e.FittingSessionId)
        {
            // Partner updates are applied independently of the Azure status, so a later Azure
            // change can still overwrite this value with Unknown.
            PhoneConnectionStatus = ConvertToPhoneConnectionStatus(e.Info.PartnerStatus);
        }
    }

    /// <summary>
    /// Failed, Idle and Reconnecting all collapse to RequestedAndFailed. Any status not listed,
    /// including values added later, maps to Unknown.
    /// </summary>
    private AzureConnectionStatus ConvertToAzureConnectionStatus(RemoteAssistanceConnectionStatus connectionStatus) =>
        connectionStatus switch
        {
            RemoteAssistanceConnectionStatus.Failed or
                RemoteAssistanceConnectionStatus.Idle or
                RemoteAssistanceConnectionStatus.Reconnecting => AzureConnectionStatus.RequestedAndFailed,
            RemoteAssistanceConnectionStatus.Connected => AzureConnectionStatus.Connected,
            RemoteAssistanceConnectionStatus.NetworkIssues => AzureConnectionStatus.Unstable,
            RemoteAssistanceConnectionStatus.Closing => AzureConnectionStatus.DisconnectingOrNotStarted,
            _ => AzureConnectionStatus.Unknown
        };

    private void SetPhoneConnectionStatusForAzureConnectionStatus()
    {
        // On Connected the phone status is left unchanged, and partner events decide it from then
        // on.
        if (AzureConnectionStatus != AzureConnectionStatus.Connected)
        {
            PhoneConnectionStatus = PhoneConnectionStatus.Unknown;
        }
    }

    /// <summary>
    /// Partner statuses other than the three listed map to Unknown.
    /// </summary>
    private PhoneConnectionStatus ConvertToPhoneConnectionStatus(PartnerConnectionStatus connectionStatus) =>
        connectionStatus switch
        {
            PartnerConnectionStatus.Connected => PhoneConnectionStatus.Connected,
            PartnerConnectionStatus.Connecting => PhoneConnectionStatus.Connecting,
            PartnerConnectionStatus.Disconnected => PhoneConnectionStatus.Disconnected,
            _ => PhoneConnectionStatus.Unknown
        };

    private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent e)
    {
        if (e.NewState is StateController.States.OffState)
        {
            // When Azure is already Unknown, this setter returns early and does not reset the
            // phone status, so the next line is needed. Otherwise the phone reset has already
            // happened and the next line is a no-op.
            AzureConnectionStatus = AzureConnectionStatus.Unknown;
            PhoneConnectionStatus = PhoneConnectionStatus.Unknown;
        }
    }
}

/*
 * Fills a DryIoc registrator with the remote assistance core in five groups, which Configure calls
 * in turn: flows and facades, session steps, cloud state and configuration, channels, and visit
 * services. Registering builds nothing, because instances are created when first resolved, so the
 * order of the groups does not matter for dependencies between them. Nearly every type is a
 * singleton. RegisterMany puts one implementation under several interfaces so that each of them
 * resolves to the same instance. ICloudCommunicationService and IAppMessageSource<AppMessage> get
 * several registrations each, so they resolve as collections.
 */
using DryIoc;
using Galmeria.RemoteAssistance.CloudSessionInterface;
using GALMERIA.RemoteAssistance.ClientInterfaces;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar.Interactions;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Module.Contracts.RemoteAssistance;
using Syrora.OneApp.Module.RemoteAssistance.Core.AppMessages;
using Syrora.OneApp.Module.RemoteAssistance.Core.AppMessages.HcpLostConnection;
using Syrora.OneApp.Module.RemoteAssistance.Core.Consents;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows.Consent;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows.LearnMore;
using Syrora.OneApp.Module.RemoteAssistance.Core.Navigation;
using Syrora.OneApp.Module.RemoteAssistance.Core.Recovery.Flow;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.HiIndicators;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Cloud;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.ConnectionStatus;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.DetectedInstruments;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.InSitu;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.SelectedHearingInstruments;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.TextChat;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.VideoControl;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.VisitStatus;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.AudiologistConnectionStatus;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.DetectedInstruments;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.SelectedHearingInstruments;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.VisitStatus;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Notifications;

namespace Syrora.OneApp.Module.RemoteAssistance.Core;

/// <summary>
/// Registers the remote assistance core: the module's facades and flows, the remote session and its
/// steps, the cloud connection, one tracker and one service per communication channel, and the
/// visit's indicators, messages and notification. The video session (IVonageService), its stream
/// trackers and the phone's audio services are the platform's and are registered by the app head.
/// </summary>
public static class RemoteAssistanceCoreComposition
{
    /// <summary>
    /// Must run before any of these services is resolved.
    /// </summary>
    public static void Configure(IRegistrator registrator)
    {
        RegisterFlows(registrator);
        RegisterSession(registrator);
        RegisterCloud(registrator);
        RegisterChannels(registrator);
        RegisterVisitServices(registrator);
    }

    /// <summary>
    /// All but the toggle consent are singletons, so every consumer of a flow or facade gets the
    /// same object and any state it holds.
    /// </summary>
    private static void RegisterFlows(IRegistrator registrator)
    {
        registrator.Register<IRemoteAssistanceFacade, RemoteAssistanceFacade>(Reuse.Singleton);
        // One FittingRecoveryFacade instance serves both facade callers and the alert bar as an
        // interaction source. Registering the two interfaces separately would create two
        // singletons that do not share state.
        registrator.RegisterMany(new[] { typeof(IFittingRecoveryFacade), typeof(IAlertBarInteractionSource) }, typeof(FittingRecoveryFacade), Reuse.Singleton);
        registrator.Register<IFittingRecoveryFlow, FittingRecoveryFlow>(Reuse.Singleton);
        registrator.Register<IBeforeTheVisitFlow, BeforeTheVisitFlow>(Reuse.Singleton);
        registrator.Register<IVisitFlow, VisitFlow>(Reuse.Singleton);
        registrator.Register<IConsentFlow, ConsentFlow>(Reuse.Singleton);
        registrator.Register<ILearnMoreFlow, LearnMoreFlow>(Reuse.Singleton);
        registrator.Register<IRemoteAssistanceConsentFacade, RemoteAssistanceConsentFacade>(Reuse.Singleton);
        // No reuse is given, so the container's default reuse applies (transient unless its rules
        // set another), and each resolve may get a new RemoteAssistanceToggleConsent.
        registrator.Register<IToggleConsent, RemoteAssistanceToggleConsent>();
    }

    /// <summary>
    /// Each step is a singleton, yet PipelineBuilder calls a step's CreateObservable each time the
    /// step is added, so every pipeline built gets its own observable from the one step object.
    /// </summary>
    private static void RegisterSession(IRegistrator registrator)
    {
        // The session manager, which builds the pipelines from the steps registered below.
        registrator.Register<IRemoteAssistanceSessionManager, RemoteAssistanceSessionManager>(Reuse.Singleton);
        registrator.Register<IGetSessionId, GetSessionId>(Reuse.Singleton);
        registrator.Register<IDownloadCcsCapability, DownloadCcsCapability>(Reuse.Singleton);
        // Steps with a counterpart are registered next to it: cloud connect and disconnect, remote
        // HAL start and stop, channels open and close, Vonage initialize and clean, audio focus,
        // audio settings and the uninterrupted-process notices. Each stop side returns Unit, the
        // shape PipelineBuilder's AddStep accepts as a cleanup step.
        registrator.Register<IConnectToCloud, ConnectToCloud>(Reuse.Singleton);
        registrator.Register<IDisconnectFromCloud, DisconnectFromCloud>(Reuse.Singleton);
        registrator.Register<INegotiateVersion, NegotiateVersion>(Reuse.Singleton);
        registrator.Register<IStartRemoteHal, StartRemoteHal>(Reuse.Singleton);
        registrator.Register<IStopRemoteHal, StopRemoteHal>(Reuse.Singleton);
        registrator.Register<IOpenChannels, OpenChannels>(Reuse.Singleton);
        registrator.Register<ICloseChannels, CloseChannels>(Reuse.Singleton);
        registrator.Register<IPcsDownloadStep, PcsDownloadStep>(Reuse.Singleton);
        registrator.Register<IInitializeVonage, InitializeVonage>(Reuse.Singleton);
        registrator.Register<ICleanVonage, CleanVonage>(Reuse.Singleton);
        registrator.Register<IStartAudioFocusInterruption, StartAudioFocusInterruption>(Reuse.Singleton);
        registrator.Register<IStopAudioFocusInterruption, StopAudioFocusInterruption>(Reuse.Singleton);
        registrator.Register<IStartPreparingAudioSettingsForVonage, StartPreparingAudioSettingsForVonage>(Reuse.Singleton);
        registrator.Register<IStopPreparingAudioSettingsForVonage, StopPreparingAudioSettingsForVonage>(Reuse.Singleton);
        registrator.Register<IStartDetectingHiStatus, StartDetectingHiStatus>(Reuse.Singleton);
        registrator.Register<INotifyUninterruptedProcessStarted, NotifyUninterruptedProcessStarted>(Reuse.Singleton);
        registrator.Register<INotifyUninterruptedProcessEnded, NotifyUninterruptedProcessEnded>(Reuse.Singleton);
        // Unlike the registrations above, these three are not among the step contracts.
        registrator.Register<IVonageServiceSessionStarter, VonageServiceSessionStarter>(Reuse.Singleton);
        registrator.Register<IVonageOnHoldState, VonageOnHoldState>(Reuse.Singleton);
        registrator.Register<IRemoteServiceAudioVideoClient, RemoteServiceAudioVideoClient>(Reuse.Singleton);
    }

    /// <summary>
    /// Registers the cloud session state, its configuration and the providers that list supported
    /// versions and channels.
    /// </summary>
    private static void RegisterCloud(IRegistrator registrator)
    {
        // IRemoteAssistanceCloudStateTracker extends both interfaces, and one instance must serve
        // both. The callbacks the cloud session calls are what become the connection events that
        // subscribers observe, so two separate singletons would leave subscribers hearing nothing.
        registrator.RegisterMany(
            new[] { typeof(IRemoteAssistanceCloudStateTracker), typeof(IRemoteAssistanceCloudSessionCallbacks) },
            typeof(RemoteAssistanceCloudStateTracker), Reuse.Singleton);
        // One configuration object is read through IRemoteAssistanceCloudSessionConfiguration and
        // written through the cloud URL and geodistribution URI setters. Values set through either
        // setter are therefore the ones that readers of the configuration get.
        registrator.RegisterMany(
            new[] { typeof(IRemoteAssistanceCloudSessionConfiguration), typeof(IRemoteAssistanceCloudUrlSetter), typeof(IRemoteAssistanceGeodistributionServiceUriSetter) },
            typeof(RemoteAssistanceCloudSessionConfiguration), Reuse.Singleton);
        registrator.Register<IHubConnectionManager, HubConnectionManager>(Reuse.Singleton);
        registrator.Register<IIdentityTokenProvider, CloudIdentityTokenProvider>(Reuse.Singleton);
        registrator.Register<ISupportedVersionsAndChannelsProvider, SupportedVersionsAndChannelsProvider>(Reuse.Singleton);
        registrator.Register<IBlRemoteVersionProvider, BlRemoteVersionProvider>(Reuse.Singleton);
        registrator.Register<INotVersionedChannelsProvider, NotVersionedChannelsProvider>(Reuse.Singleton);
        registrator.Register<IHalChannelsProvider, HalChannelsProvider>(Reuse.Singleton);
        registrator.Register<IBlChannelsProvider, BlChannelsProvider>(Reuse.Singleton);
    }

    /// <summary>
    /// Each channel's tracker receives its messages (the transport callbacks) and publishes them; each
    /// channel's service opens and closes the channel with the session (OpenChannels/CloseChannels
    /// take all of them) and sends on it.
    /// </summary>
    private static void RegisterChannels(IRegistrator registrator)
    {
        // TEventData picks the closed generic interfaces. For example, VisitStatusTracker answers
        // IRemoteAssistanceCloudTransportCallbacks<VisitStatusEventData> and
        // ICloudCommunicationTracker<VisitStatusEventData>, so the transport side and the
        // subscribers of that channel reach one instance.
        RegisterTracker<VisitStatusEventData, VisitStatusTracker>(registrator);
        RegisterTracker<AudiologistConnectionEventData, ConnectionStatusTracker>(registrator);
        RegisterTracker<SelectedHearingInstrumentsEventData, SelectedHearingInstrumentsTracker>(registrator);
        RegisterTracker<VideoControlRestartSessionEventData, VideoControlTracker>(registrator);
        // Registered by hand rather than through RegisterTracker because TextChatTracker also
        // serves ITextChatTracker. All three interfaces resolve to the same instance.
        registrator.RegisterMany(
            new[] { typeof(ITextChatTracker), typeof(IRemoteAssistanceCloudTransportCallbacks<TextChatEventData>), typeof(ICloudCommunicationTracker<TextChatEventData>) },
            typeof(TextChatTracker), Reuse.Singleton);
        // Detected instruments get only the callbacks registration here: no
        // ICloudCommunicationTracker<DetectedInstrumentsEventData> is registered in this
        // composition.
        registrator.Register<IRemoteAssistanceCloudTransportCallbacks<DetectedInstrumentsEventData>, DetectedInstrumentsCallback>(Reuse.Singleton);

        // Six services are registered under ICloudCommunicationService, one per channel. The first
        // three also serve their own interface through RegisterMany and share that instance; the
        // last three are reachable only through ICloudCommunicationService. A channel service left
        // out of ICloudCommunicationService would not be among those opened and closed with the
        // session.
        registrator.RegisterMany(new[] { typeof(IVisitStatusService), typeof(ICloudCommunicationService) }, typeof(VisitStatusService), Reuse.Singleton);
        registrator.RegisterMany(new[] { typeof(ITextChatMessenger), typeof(ICloudCommunicationService) }, typeof(TextChatService), Reuse.Singleton);
        registrator.RegisterMany(new[] { typeof(IDetectedInstrumentsService), typeof(ICloudCommunicationService) }, typeof(DetectedInstrumentsService), Reuse.Singleton);
        registrator.Register<ICloudCommunicationService, ConnectionStatusService>(Reuse.Singleton);
        registrator.Register<ICloudCommunicationService, SelectedHearingInstrumentsService>(Reuse.Singleton);
        registrator.Register<ICloudCommunicationService, VideoControlService>(Reuse.Singleton);
        // These two are not ICloudCommunicationService entries, so they are not part of the
        // channel set.
        registrator.Register<IDetectedInstrumentsResultService, DetectedInstrumentsResultService>(Reuse.Singleton);
        registrator.Register<IInSituExamStateTracker, InSituExamStateTracker>(Reuse.Singleton);
    }

    /// <summary>
    /// No generic constraint ties TTracker to the two interfaces, so the compiler does not catch a
    /// tracker type that lacks one of them.
    /// </summary>
    private static void RegisterTracker<TEventData, TTracker>(IRegistrator registrator)
    {
        registrator.RegisterMany(
            new[] { typeof(IRemoteAssistanceCloudTransportCallbacks<TEventData>), typeof(ICloudCommunicationTracker<TEventData>) },
            typeof(TTracker), Reuse.Singleton);
    }

    private static void RegisterVisitServices(IRegistrator registrator)
    {
        registrator.Register<IHiIndicatorsManager, HiIndicatorsManager>(Reuse.Singleton);
        registrator.Register<IHiIndicatorsAnalyticsLogger, HiIndicatorsAnalyticsLogger>(Reuse.Singleton);
        registrator.Register<IOngoingVisitNotificationManager, OngoingVisitNotificationManager>(Reuse.Singleton);
        registrator.Register<IHcpNotificationAboutCallReceivedService, HcpNotificationAboutCallReceivedAboutCallReceivedService>(Reuse.Singleton);
        // RemoteVisitInProgressMessageSource and the manager below both register as
        // IAppMessageSource<AppMessage>, adding two entries to that collection. Each keeps one
        // instance across its interfaces, so invoking through IRemoteVisitInProgressMessageInvoker
        // acts on the same object that message consumers hold.
        registrator.RegisterMany(
            new[] { typeof(IRemoteVisitInProgressMessageInvoker), typeof(IAppMessageSource<AppMessage>) },
            typeof(RemoteVisitInProgressMessageSource), Reuse.Singleton);
        // Also registered as an IAppStartService, so app-start consumers get the same instance
        // that serves as message source and manager.
        registrator.RegisterMany(
            new[] { typeof(IHcpNetworkDisconnectedMessageManager), typeof(IAppMessageSource<AppMessage>), typeof(IAppStartService) },
            typeof(HcpNetworkDisconnectedMessageSourceManager), Reuse.Singleton);
        // Default reuse applies here too, as with the toggle consent.
        registrator.Register<IDeepLinkAction, RemoteVisitNotificationDeepLinkAction>();
    }
}

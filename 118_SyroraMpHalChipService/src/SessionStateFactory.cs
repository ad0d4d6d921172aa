/*
 * Picks and builds the session state for a medium session from an optional participant string. The
 * constructor stores the shared factories and services, and Create hands each state only the ones
 * it needs. A null or "NORMAL" participant gives a normal state wired to the queue, chip
 * controller and work item executor factories. "HCP" gives a remote assistance state built from
 * the cloud and publisher factories. "ENDUSER" gives a remote assistance state that wraps an inner
 * session state, and any other value throws.
 */
using System;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.RemoteAssistance;
using Syrora.MpHal.ChipService.RemoteAssistance.Serialization;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService;

internal class SessionStateFactory : ISessionStateFactory
{
    private readonly ICommunicationQueueFactory communicationQueueFactory;
    private readonly IAuroraChipControllerContainerFactory auroraChipControllerContainerFactory;
    private readonly IWorkItemExecutorFactory workItemExecutorFactory;
    private readonly IMediumService mediumService;
    /// <summary>
    /// Passed on as the Lazy wrapper itself, so this factory never reads Value and never forces the
    /// storage to be created.
    /// </summary>
    private readonly Lazy<IHIConfigurationStorage> configurationStorage;
    private readonly IHalDataSerializer commandSerializer;
    /// <summary>
    /// Optional. It is passed to each created state as is, so a null provider reaches all of them.
    /// </summary>
    private readonly ILoggerProvider? loggerProvider;
    private readonly IRemoteAssistanceTransportFactory remoteAssistanceTransportFactory;
    private readonly IRemoteAssistanceEndUserTransportFactory endUserTransportFactory;
    private readonly IEndUserChipCallbacksFactory chipCallbacksFactory;
    private readonly IRemoteAssistanceHcpPublisherFactory remoteAssistanceHcpPublisherFactory;
    private readonly IRemoteAssistanceHcpPortScanningCallback remoteAssistanceHcpPortScanningCallback;
    private readonly ICloudConnectionFactory cloudConnectionFactory;

    public SessionStateFactory(ICommunicationQueueFactory communicationQueueFactory,
        IAuroraChipControllerContainerFactory auroraChipControllerContainerFactory,
        IWorkItemExecutorFactory workItemExecutorFactory,
        IMediumService mediumService,
        IRemoteAssistanceTransportFactory remoteAssistanceTransportFactory,
        IRemoteAssistanceEndUserTransportFactory endUserTransportFactory,
        IEndUserChipCallbacksFactory chipCallbacksFactory,
        IRemoteAssistanceHcpPublisherFactory remoteAssistanceHcpPublisherFactory,
        IRemoteAssistanceHcpPortScanningCallback remoteAssistanceHcpPortScanningCallback,
        ICloudConnectionFactory cloudConnectionFactory,
        Lazy<IHIConfigurationStorage> configurationStorage,
        IHalDataSerializer commandSerializer,
        ILoggerProvider? loggerProvider = null)
    {
        // A null argument fails here at construction, not later inside whichever Create branch
        // first needs it.
        this.communicationQueueFactory = communicationQueueFactory ?? throw new ArgumentNullException(nameof(communicationQueueFactory));
        this.auroraChipControllerContainerFactory = auroraChipControllerContainerFactory ?? throw new ArgumentNullException(nameof(auroraChipControllerContainerFactory));
        this.workItemExecutorFactory = workItemExecutorFactory ?? throw new ArgumentNullException(nameof(workItemExecutorFactory));
        this.mediumService = mediumService ?? throw new ArgumentNullException(nameof(mediumService));
        this.remoteAssistanceTransportFactory = remoteAssistanceTransportFactory ?? throw new ArgumentNullException(nameof(remoteAssistanceTransportFactory));
        this.endUserTransportFactory = endUserTransportFactory ?? throw new ArgumentNullException(nameof(endUserTransportFactory));
        this.chipCallbacksFactory = chipCallbacksFactory ?? throw new ArgumentNullException(nameof(chipCallbacksFactory));
        this.remoteAssistanceHcpPublisherFactory = remoteAssistanceHcpPublisherFactory ?? throw new ArgumentNullException(nameof(remoteAssistanceHcpPublisherFactory));
        this.remoteAssistanceHcpPortScanningCallback = remoteAssistanceHcpPortScanningCallback ?? throw new ArgumentNullException(nameof(remoteAssistanceHcpPortScanningCallback));
        this.cloudConnectionFactory = cloudConnectionFactory ?? throw new ArgumentNullException(nameof(cloudConnectionFactory));
        this.configurationStorage = configurationStorage;
        this.commandSerializer = commandSerializer;
        this.loggerProvider = loggerProvider;
    }

    /// <inheritdoc/>
    public ISessionState Create(IMediumSession mediumSession, ISessionState? innerSessionState, string? participant = null)
    {
        // The match ignores case, because the participant is upper-cased with the invariant
        // culture: "EndUser" becomes "ENDUSER". A null participant stays null through the
        // null-conditional call and lands on the null case.
        switch (participant?.ToUpperInvariant())
        {
            case "HCP":
                // The trailing 5000 is passed to the state unchanged; this factory gives it no
                // other meaning.
                return new RemoteAssistanceHcpSessionState(remoteAssistanceTransportFactory, remoteAssistanceHcpPublisherFactory,
                    remoteAssistanceHcpPortScanningCallback,
                    cloudConnectionFactory,
                    mediumSession, loggerProvider, 5000);
            // The end-user state needs an inner state, which is passed in by the caller.
            case "ENDUSER":
                // Should never be null, but better safe than sorry
                innerSessionState ??= Create(mediumSession, null);
                return new RemoteAssistanceEndUserSessionState(
                    remoteAssistanceTransportFactory, endUserTransportFactory, chipCallbacksFactory, mediumSession, innerSessionState, loggerProvider);
            // A missing participant and "NORMAL" share one branch, so callers that pass no
            // participant get the normal state.
            case null:
            case "NORMAL":
                return new NormalSessionState(communicationQueueFactory, auroraChipControllerContainerFactory, workItemExecutorFactory,
                    mediumService, mediumSession, configurationStorage, commandSerializer, loggerProvider);
            default:
                // Reached for any other text, including the empty string. For example, "" stays ""
                // after upper-casing, matches no case, and throws with the original value
                // attached.
                throw new ArgumentOutOfRangeException(nameof(participant), participant, null);
        }
    }
}

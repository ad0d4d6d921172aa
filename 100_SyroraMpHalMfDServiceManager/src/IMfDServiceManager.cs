/*
 * Works with services through a session id and port pair: it activates or deactivates the pair,
 * reads its catalog, builds and executes operation packages, and subscribes or unsubscribes
 * events. Every method takes the session id and port, and the three events report the same pair
 * back through ConnectionInfoEventArgs.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.MfDServiceManager;

public interface IMfDServiceManager
{
    event EventHandler<ActivationStateChangedEventArgs>? ActivationStateChanged;

    event EventHandler<EventReceivedEventArgs>? MfDEventReceived;

    event EventHandler<CommunicationErrorEventArgs>? CommunicationError;

    Task ActivateAsync(string sessionId, string port);

    Task DeactivateAsync(string sessionId, string port);

    bool IsActivated(string sessionId, string port);

    IMfDServiceCatalog GetServiceCatalog(string sessionId, string port);

    IMfDServiceOperationPackageBuilder CreateServiceOperationPackageBuilder(string sessionId, string port);

    Task ExecuteAsync(string sessionId, string port, IMfDServiceOperationPackage operationPackage);

    Task SubscribeEventAsync(string sessionId, string port, params IMfDEventDeclaration[] eventDeclarations);

    Task UnsubscribeEventAsync(string sessionId, string port, params IMfDEventDeclaration[] eventDeclarations);

    /// <summary>
    /// These overloads take event names instead of event declarations.
    /// </summary>
    Task SubscribeEventAsync(string sessionId, string port, params string[] eventNames);

    Task UnsubscribeEventAsync(string sessionId, string port, params string[] eventNames);
}

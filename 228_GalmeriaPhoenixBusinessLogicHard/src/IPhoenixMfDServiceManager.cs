/*
 * Runs MfD services on an instrument in two ways. One way addresses a call by feature context,
 * operation or event path, medium connection and side. The other addresses it by session id and
 * port. The second way works with activation per named context, a package builder from
 * CreateServiceOperationPackageBuilder, ExecuteAsync to run an operation package, and event
 * subscriptions.
 */
using Syrora.MpHal.MfDServiceManager;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public interface IPhoenixMfDServiceManager
    {
        Task<IMfDServiceOperation> ExecuteMethodAsync(MfDServiceFeatureContext featureContext, string operationPath, MediumConnectionSession mediumConnection, StrictSide side, IMfDServiceCallbacks callbacks, Dictionary<string, object> input = null);

        Task SubscribeAsync(MfDServiceFeatureContext featureContext, string eventPath, MediumConnectionSession mediumConnection, StrictSide side, IMfDServiceCallbacks callbacks);

        Task UnsubscribeAsync(MfDServiceFeatureContext featureContext, string eventPath, MediumConnectionSession mediumConnection, StrictSide side);

        /// <summary>
        /// Returns two booleans for the given operation path.
        /// </summary>
        Task<(bool, bool)> HasOperationWithPath(MfDServiceFeatureContext featureContext, string operationPath, MediumConnectionSession mediumConnection, StrictSide side, IMfDServiceCallbacks callbacks);
        /// <summary>
        /// Activation and deactivation take a context string, and IsActivated checks the state for
        /// one context.
        /// </summary>
        Task ActivateAsync(string sessionId, string port, IMfDServiceCallbacks mfDServiceCallbacks, string context);
        Task DeactivateAsync(string sessionId, string port, string context);
        /// <summary>
        /// Unlike DeactivateAsync, this call takes no context.
        /// </summary>
        Task ForceDeactivateAsync(string sessionId, string port);

        IMfDServiceOperationPackageBuilder CreateServiceOperationPackageBuilder(string sessionId, string port);

        Task ExecuteAsync(string sessionId, string port, IMfDServiceOperationPackage operationPackage);

        IMfDServiceCatalog GetServiceCatalog(string sessionId, string port);

        bool IsActivated(string sessionId, string port, string context);

        /// <summary>
        /// Events can be named by declaration objects or by plain names. Both overloads take params
        /// arrays, and the unsubscribe calls mirror them.
        /// </summary>
        Task SubscribeEventAsync(string sessionId, string port, params IMfDEventDeclaration[] eventDeclarations);

        Task SubscribeEventAsync(string sessionId, string port, params string[] eventNames);

        Task UnsubscribeEventAsync(string sessionId, string port, params IMfDEventDeclaration[] eventDeclarations);

        Task UnsubscribeEventAsync(string sessionId, string port, params string[] eventNames);
    }
}

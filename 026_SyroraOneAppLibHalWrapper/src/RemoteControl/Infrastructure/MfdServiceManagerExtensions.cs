/*
 * Looks up an operation declaration by path in the catalog for one session and port, throwing
 * instead of returning null so callers can use the result directly.
 */
using Syrora.MpHal.MfDServiceManager;
using System;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure
{
    public static class MfdServiceManagerExtensions
    {
        public static IMfDOperationDeclaration GetOperationDeclaration(this IMfDServiceManager serviceManager,
            string operationName,
            string sessionId,
            string hiPort)
        {
            var serviceCatalog = serviceManager.GetServiceCatalog(sessionId, hiPort);
            // Guarded by HasOperationWithPath so FindOperationWithPath is only called for a path
            // the catalog reports.
            if (serviceCatalog.HasOperationWithPath(operationName))
            {
                return serviceCatalog.FindOperationWithPath(operationName);
            }

            throw new InvalidOperationException($"Missing {operationName} in operations");
        }
    }
}

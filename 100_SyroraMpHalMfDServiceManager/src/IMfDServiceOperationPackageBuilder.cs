/*
 * Fluent builder for an operation package: each Set and Add method returns the builder, so calls
 * can be chained, and Build returns the resulting IMfDServiceOperationPackage.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MfDServiceManager;

public interface IMfDServiceOperationPackageBuilder
{
    IMfDServiceOperationPackageBuilder SetMinimumSessionRequiredSession(SessionType sessionType);

    IMfDServiceOperationPackageBuilder AddKeepSession();

    IMfDServiceOperationPackageBuilder AddStartAccessSemaphore();

    IMfDServiceOperationPackageBuilder AddStopAccessSemaphore();

    /// <summary>
    /// Also returns the created operation through the out parameter, so the caller keeps a handle
    /// to it; the input dictionary may be null.
    /// </summary>
    IMfDServiceOperationPackageBuilder AddOperation(
        IMfDOperationDeclaration operation,
        Dictionary<string, object>? input,
        out IMfDServiceOperation serviceOperation);

    /// <summary>
    /// Adds one subscribe operation per event declaration.
    /// </summary>
    IMfDServiceOperationPackageBuilder AddSubscribeEventOperations(params IMfDEventDeclaration[] operationDeclarations);

    /// <summary>
    /// Adds one unsubscribe operation per event declaration.
    /// </summary>
    IMfDServiceOperationPackageBuilder AddUnsubscribeEventOperations(params IMfDEventDeclaration[] operationDeclarations);

    IMfDServiceOperationPackage Build();
}

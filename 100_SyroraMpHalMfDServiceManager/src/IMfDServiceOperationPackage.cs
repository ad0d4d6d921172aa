/*
 * A built batch of operations with its session settings: the minimum session type, a keep-session
 * flag, and flags to start or stop the access semaphore.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MfDServiceManager;

public interface IMfDServiceOperationPackage
{
    SessionType MinimumRequiredSession { get; }

    bool KeepSession { get; }

    bool StartAccessSemaphore { get; }

    bool StopAccessSemaphore { get; }

    IEnumerable<IMfDServiceOperation> Operations { get; }

}

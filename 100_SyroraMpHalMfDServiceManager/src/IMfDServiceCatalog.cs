/*
 * Looks up declared services by name, and events or operations by path; the Has methods are
 * existence checks that sit beside the Find lookups.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MfDServiceManager;

public interface IMfDServiceCatalog
{
    IEnumerable<IMfDServiceDeclaration> Services { get; }

    IMfDServiceDeclaration FindService(string name);

    IMfDEventDeclaration FindEventWithPath(string path);

    IMfDOperationDeclaration FindOperationWithPath(string path);

    bool HasService(string name);

    bool HasOperationWithPath(string path);

    bool HasEventWithPath(string path);
}

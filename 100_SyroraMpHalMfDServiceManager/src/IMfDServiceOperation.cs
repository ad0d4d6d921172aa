/*
 * One operation in a package: its name, its kind, and its input and output values keyed by name.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MfDServiceManager;

public interface IMfDServiceOperation
{
    string Name { get; }

    IDictionary<string, object> Input { get; }

    IDictionary<string, object> Output { get; }

    OperationKind OperationKind { get; }

}

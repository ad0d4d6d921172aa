/*
 * Describes one service: its name, its version, and its operations and events keyed by string.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MfDServiceManager;

public interface IMfDServiceDeclaration
{
    string Name { get; }

    Version Version { get; }

    IDictionary<string, IMfDOperationDeclaration> Operations { get; }

    IDictionary<string, IMfDEventDeclaration> Events { get; }

}

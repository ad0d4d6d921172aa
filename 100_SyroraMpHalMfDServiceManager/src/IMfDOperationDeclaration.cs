/*
 * Describes a declared operation: its name, its input and output names, and a membership check for
 * each.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MfDServiceManager;

public interface IMfDOperationDeclaration
{
    string Name { get; }

    IEnumerable<string> Input { get; }

    IEnumerable<string> Output { get; }

    bool HasInput(string name);

    bool HasOutput(string name);
}

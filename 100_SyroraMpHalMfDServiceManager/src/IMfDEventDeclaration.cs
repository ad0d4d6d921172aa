/*
 * Describes a declared event by its name and lets callers check whether it has a named output.
 */
namespace Syrora.MpHal.MfDServiceManager;

public interface IMfDEventDeclaration
{
    string Name { get; }

    bool HasOutput(string name);
}

/*
 * Describes one service by name and version, with its operations and events keyed by their Name.
 */
namespace Syrora.MpHal.MfDServiceManager.ServiceDeclarations;

public class MfDServiceDeclaration : IMfDServiceDeclaration
{
  public MfDServiceDeclaration(
    string name,
    Version version,
    IEnumerable<IMfDOperationDeclaration>? operations,
    IEnumerable<IMfDEventDeclaration>? events)
  {
    if (string.IsNullOrEmpty(name))
    {
      throw new ArgumentException("The name of the service cannot be null or empty", nameof(name));
    }

    this.Name = name;

    this.Version = version ?? throw new ArgumentNullException(nameof(version));
    // Despite the nullable parameter types, null throws; two declarations with the same name make
    // ToDictionary throw ArgumentException.
    this.Operations = operations?.ToDictionary(o => o.Name, o => o)
      ?? throw new ArgumentNullException(nameof(operations));
    this.Events = events?.ToDictionary(e => e.Name, e => e)
      ?? throw new ArgumentNullException(nameof(events));
  }

  public string Name { get; }

  public Version Version { get; }

  public IDictionary<string, IMfDOperationDeclaration> Operations { get; }

  public IDictionary<string, IMfDEventDeclaration> Events { get; }
}

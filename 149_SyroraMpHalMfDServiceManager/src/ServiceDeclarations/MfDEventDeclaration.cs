/*
 * Names an event and answers whether it has a given output parameter.
 */
namespace Syrora.MpHal.MfDServiceManager.ServiceDeclarations;

public class MfDEventDeclaration : IMfDEventDeclaration
{
  private readonly IEnumerable<string> outputParameters;

  public MfDEventDeclaration(string name, IEnumerable<string> outputParameters)
  {
    ArgumentException.ThrowIfNullOrEmpty(name, nameof(name));

    this.Name = name;
    this.outputParameters = outputParameters ?? throw new ArgumentNullException(nameof(outputParameters));
  }

  public string Name { get; }

  /// <summary>
  /// Null or empty names give false; otherwise an exact, case-sensitive match is searched.
  /// </summary>
  public bool HasOutput(string name)
  {
    if (string.IsNullOrEmpty(name))
    {
      return false;
    }

    return this.outputParameters.Any(p => p == name);
  }
}

/*
 * Names an operation and lists its input and output parameters; MfDServiceOperationPackageBuilder
 * uses Input and HasInput to validate the input supplied to an operation.
 */
namespace Syrora.MpHal.MfDServiceManager.ServiceDeclarations;

public class MfDOperationDeclaration : IMfDOperationDeclaration
{
  private readonly IEnumerable<string> inputParameters;

  private readonly IEnumerable<string> outputParameters;

  public MfDOperationDeclaration(
    string name,
    IEnumerable<string> inputParameters,
    IEnumerable<string> outputParameters)
  {
    ArgumentException.ThrowIfNullOrEmpty(name, nameof(name));

    this.Name = name;
    this.inputParameters = inputParameters ?? throw new ArgumentNullException(nameof(inputParameters));
    this.outputParameters = outputParameters ?? throw new ArgumentNullException(nameof(outputParameters));
  }

  public string Name { get; }

  /// <summary>
  /// Returns the stored sequence as given, so it is enumerated again on each use.
  /// </summary>
  public IEnumerable<string> Input => this.inputParameters;

  public IEnumerable<string> Output => this.outputParameters;

  /// <summary>
  /// Null or empty names give false; otherwise an exact, case-sensitive match over the declared
  /// inputs.
  /// </summary>
  public bool HasInput(string name)
  {
    if (string.IsNullOrEmpty(name))
    {
      return false;
    }

    return this.inputParameters.Any(p => p == name);
  }

  public bool HasOutput(string name)
  {
    if (string.IsNullOrEmpty(name))
    {
      return false;
    }

    return this.outputParameters.Any(p => p == name);
  }
}
